/*
 * Draws the overhead status bars for every player and the spell icons in the quickslots.
 * RenderBars runs once per call over all players. It draws a progress bar for a spell cast or a
 * resurrection, then stacks shield, absorb and health bars above the entity, plus a separate bar
 * for the local player's pet. RenderQuickSlot sends each slot to item or spell drawing, and
 * __RenderSpellslot styles the icon by the spell's prerequisite result. To swap shader effects it
 * ends and restarts the caller's SpriteBatch, so the caller must have begun it and gets back a
 * Deferred, AlphaBlend, PointClamp batch with no effect. State kept between frames: the
 * iBarAppearCounter fade field, and each spell slot's iSpellReadyCounter and enPrereqMetLastFrame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public partial class HudRenderComponent : RenderComponent
    {
        /// <summary>
        /// Called with a SpriteBatch that is already begun. Positions are screen pixels from each
        /// entity's world position minus the camera's top-left, rounded to whole pixels so the
        /// 1-pixel fills stay crisp.
        /// </summary>
        public void RenderBars(SpriteBatch spriteBatch)
        {
            // No bars are drawn while a cutscene runs.
            if (Program.GetTheGame().xCutsceneMaster.bInCutscene)
                return;

            Options xOptions = Program.GetTheGame().xOptions;

            // Fill colour for the local player's shield bar.
            Color cShieldBar = new Color(144, 236, 236);

            PlayerView localPlayerView = Program.GetTheGame().xLocalPlayer;

            // Stays zero unless a player's shield break shake applies; it is added to every
            // stacked bar, including the pet bar.
            Vector2 v2Shake = Vector2.Zero;

            foreach (PlayerView xView in Program.GetTheGame().dixPlayers.Values)
            {
                // True while iShieldRecoveryCooldown is within 25 of
                // iShieldBreakRecoveryTimeToSet. Next(3) - 1 gives -1, 0 or 1 on each axis, so the
                // bars jitter by up to one pixel.
                if (xView.xEntity.xBaseStats.iShieldRecoveryCooldown > xView.xEntity.xBaseStats.iShieldBreakRecoveryTimeToSet - 25)
                {
                    v2Shake = new Vector2(Program.GetTheGame().randomInVisual.Next(3) - 1, Program.GetTheGame().randomInVisual.Next(3) - 1);
                }

                if (xView.xEntity.xBaseStats.xSpellCast != null)
                {
                    // Cast bar display
                    int iSpellBarLength = (int)(34 * xView.xEntity.xBaseStats.xSpellCast.fPercentageComplete);
                    // The bar fades in over the first 5% of the cast: at 0.025 complete, alpha is
                    // 0.5.
                    float fAlpha = 1f;
                    if (xView.xEntity.xBaseStats.xSpellCast.fPercentageComplete < 0.05f)
                        fAlpha = xView.xEntity.xBaseStats.xSpellCast.fPercentageComplete / 0.05f;

                    // The fill is at most 34 pixels, so a completion above 1 cannot draw past the
                    // frame. At 0.5 complete the fill is 17 pixels.
                    if (iSpellBarLength > 34)
                        iSpellBarLength = 34;

                    // The frame sits 18 pixels left of and 40 above the entity. The fill is two
                    // 1-pixel rows, light above dark, inset by 2.
                    Vector2 v2SpellBarPos = Utility.Vector2_ToInts(xView.xEntity.xTransform.v2Pos - xCamera.v2TopLeft) - new Vector2(18, 40);
                    spriteBatch.Draw(txSpellBar, v2SpellBarPos, null, Color.White * fAlpha);
                    spriteBatch.Draw(RenderMaster.txNoTex, v2SpellBarPos + new Vector2(2, 2), new Rectangle(0, 0, iSpellBarLength, 1), new Color(93, 209, 208) * fAlpha);
                    spriteBatch.Draw(RenderMaster.txNoTex, v2SpellBarPos + new Vector2(2, 3), new Rectangle(0, 0, iSpellBarLength, 1), new Color(70, 141, 159) * fAlpha);
                }
                else if (xView.xEntity.xResurrectAid.xCurrentResurrector != null)
                {
                    // Cast bar display
                    int iSpellBarLength = (int)(34 * (xView.xEntity.xResurrectAid.iCounter / (float)xView.xEntity.xResurrectAid.iResurrectTick));
                    // Resurrection progress is iCounter / iResurrectTick on the same 34-pixel
                    // scale. A counter of 30 out of 60 gives 17 pixels, and alpha fades in over
                    // the first 10 counts.
                    float fAlpha = 1f;
                    if (xView.xEntity.xResurrectAid.iCounter < 10)
                        fAlpha = xView.xEntity.xResurrectAid.iCounter / 10f;

                    if (iSpellBarLength > 34)
                        iSpellBarLength = 34;

                    // This bar is placed over the resurrector, not over the player being revived.
                    Vector2 v2SpellBarPos = Utility.Vector2_ToInts(xView.xEntity.xResurrectAid.xCurrentResurrector.xEntity.xTransform.v2Pos - xCamera.v2TopLeft) - new Vector2(18, 40);
                    spriteBatch.Draw(txSpellBar, v2SpellBarPos, null, Color.White * fAlpha);
                    spriteBatch.Draw(RenderMaster.txNoTex, v2SpellBarPos + new Vector2(2, 2), new Rectangle(0, 0, iSpellBarLength, 1), new Color(93, 209, 208) * fAlpha);
                    spriteBatch.Draw(RenderMaster.txNoTex, v2SpellBarPos + new Vector2(2, 3), new Rectangle(0, 0, iSpellBarLength, 1), new Color(70, 141, 159) * fAlpha);
                }

                // Stacked bars are skipped while this player is casting, because the cast bar
                // takes that space, and while the player is dead.
                if (xView.xEntity.xBaseStats.xSpellCast == null && !xView.xViewStats.bIsDead)
                {
                    // Only the local player's shield bar is shown, when iInShield is not negative
                    // or the shield is below full HP.
                    bool bShowShield = localPlayerView == xView && (xView.xEntity.xBaseStats.iInShield >= 0 || xView.xEntity.xBaseStats.iShieldHP < xView.xEntity.xBaseStats.iShieldMaxHP);
                    // The absorb bar shows only for the local player, when fPoisonCounter is
                    // strictly between 0 and 1 and the entity is not in teleport mode.
                    bool bShowProjectileAbsorb = localPlayerView == xView && xView.xEntity.xBaseStats.fPoisonCounter > 0f && xView.xEntity.xBaseStats.fPoisonCounter < 1f && !xView.xEntity.bInTeleportMode;
                    bool bShowHealthBar = false;

                    if (xView == localPlayerView)
                    {
                        // AlwaysOn shows the bar at any HP, Partial only below 40%. Either way it
                        // needs HP below 100%, so a full-health bar never appears.
                        if (xOptions.byPlayerBars == (int)Options.PlayerBarsType.AlwaysOn || (xOptions.byPlayerBars == (int)Options.PlayerBarsType.Partial && xView.xEntity.xBaseStats.HPAsPercentage < 0.4f))
                        {
                            if (xView.xEntity.xBaseStats.HPAsPercentage < 1f)
                                bShowHealthBar = true;
                        }
                    }
                    else
                    {
                        if (xOptions.byAllyBars == (int)Options.PlayerBarsType.AlwaysOn || (xOptions.byAllyBars == (int)Options.PlayerBarsType.Partial && xView.xEntity.xBaseStats.HPAsPercentage < 0.4f))
                        {
                            if (xView.xEntity.xBaseStats.HPAsPercentage < 1f)
                                bShowHealthBar = true;
                        }
                    }
                    bShowHealthBar = Program.game.xCutsceneMaster.bInCutscene ? false : bShowHealthBar;

                    // Base height is 28 pixels above the entity, plus 4 for each bar shown. The
                    // first bar drawn goes highest, and each later bar drops 4. With shield and
                    // health shown this starts at 36: the shield is drawn at 36 and health at 32.
                    int iRenderFrom = 28;
                    if (bShowShield)
                        iRenderFrom += 4;
                    if (bShowProjectileAbsorb)
                        iRenderFrom += 4;
                    if (bShowHealthBar)
                        iRenderFrom += 4;

                    // The fade applies only to the local player's shield bar; the other bars use
                    // their own alpha.
                    float fLocalAlpha = 1f;
                    if (xView == localPlayerView)
                    {
                        if (bShowShield)
                        {
                            // The counter rises by 1 per call up to 10 while the shield bar shows
                            // and falls by 2 otherwise. From 10 that is 8, 6, and so on to 0, so
                            // the fade-out is twice as fast as the fade-in.
                            if (iBarAppearCounter < 10)
                                iBarAppearCounter++;
                        }
                        else
                        {
                            if (iBarAppearCounter > 0)
                                iBarAppearCounter -= 2;
                        }

                        fLocalAlpha = iBarAppearCounter / 10f;
                    }

                    if (bShowShield)
                    {
                        // Every small bar shares one layout: a frame 10 pixels left of the entity,
                        // a 17-pixel black line at +5, and a fill of up to 15 pixels at (2,2).
                        Vector2 v2BarPos = Utility.Vector2_ToInts(xView.xEntity.xTransform.v2Pos - xCamera.v2TopLeft) - new Vector2(10, iRenderFrom);
                        // Shield fill is 15 pixels scaled by shield HP over max: 30 of 60 gives 7
                        // after truncation.
                        int iProgress = (int)(15f * (xView.xEntity.xBaseStats.iShieldHP / (float)xView.xEntity.xBaseStats.iShieldMaxHP));

                        spriteBatch.Draw(txShieldBar, v2BarPos + v2Shake, null, Color.White * fLocalAlpha);
                        spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + v2Shake + new Vector2(1, 5), new Rectangle(0, 0, 17, 1), Color.Black * fLocalAlpha);
                        spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + v2Shake + new Vector2(2, 2), new Rectangle(0, 0, iProgress, 1), cShieldBar * fLocalAlpha);

                        iRenderFrom -= 4;
                    }

                    if (bShowProjectileAbsorb)
                    {
                        float fAlpha = 1f;
                        fAlpha = 1f;
                        Vector2 v2BarPos = Utility.Vector2_ToInts(xView.xEntity.xTransform.v2Pos - xCamera.v2TopLeft) - new Vector2(10, iRenderFrom);
                        // Fill starts from fPoisonCounter. While iTwilightModeJuice is below its
                        // max it shows that ratio instead: 20 of 40 gives 7 pixels.
                        int iProgress = (int)(15f * xView.xEntity.xBaseStats.fPoisonCounter);
                        if (xView.xEntity.iTwilightModeJuice < xView.xEntity.iTwilightModeJuiceMax)
                        {
                            iProgress = (int)(15f * (xView.xEntity.iTwilightModeJuice / (float)xView.xEntity.iTwilightModeJuiceMax));
                        }

                        spriteBatch.Draw(txShieldBar, v2BarPos + v2Shake, null, Color.White * fAlpha);
                        spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + v2Shake + new Vector2(1, 5), new Rectangle(0, 0, 17, 1), Color.Black * fAlpha);
                        spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + v2Shake + new Vector2(2, 2), new Rectangle(0, 0, iProgress, 1), Color.LightGreen * fAlpha);

                        iRenderFrom -= 4;
                    }

                    if (bShowHealthBar)
                    {
                        float fAlpha = 1f;
                        // A counter of 0 leaves alpha at 1. Counts 1 to 9 fade in. The last 10
                        // counts before iShowHealthDisplayTime fade out: with a display time of
                        // 100, a counter of 95 gives 1 - (95 - 90) / 10 = 0.5.
                        if (xView.xEntity.iShowHealthCounter > 0)
                        {
                            if (xView.xEntity.iShowHealthCounter < 10)
                                fAlpha = xView.xEntity.iShowHealthCounter / 10f;
                            else if (xView.xEntity.iShowHealthCounter > xView.xEntity.iShowHealthDisplayTime - 10)
                            {
                                fAlpha = (xView.xEntity.iShowHealthCounter - (xView.xEntity.iShowHealthDisplayTime - 10)) / 10f;
                                fAlpha = 1f - fAlpha;
                            }
                        }
                        Vector2 v2BarPos = Utility.Vector2_ToInts(xView.xEntity.xTransform.v2Pos - xCamera.v2TopLeft) - new Vector2(10, iRenderFrom);
                        // HP fill uses the same 15-pixel scale, so 40% HP gives 6 pixels.
                        int iProgress = (int)(15f * xView.xEntity.xBaseStats.HPAsPercentage);

                        spriteBatch.Draw(txShieldBar, v2BarPos + v2Shake, null, Color.White * fAlpha);
                        spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + v2Shake + new Vector2(1, 5), new Rectangle(0, 0, 17, 1), Color.Black * fAlpha);
                        spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + v2Shake + new Vector2(2, 2), new Rectangle(0, 0, iProgress, 1), new Color(239, 121, 121) * fAlpha);

                        iRenderFrom -= 4;
                    }

                    // The pet bar shows only for the local player's pet while it is damaged but
                    // alive. It is placed from the pet's own position and does not use the
                    // stacking height.
                    if (localPlayerView == xView && xView.xGUIStuff.xFrostyFriend != null && xView.xGUIStuff.xFrostyFriend.xBaseStats.iHP < xView.xGUIStuff.xFrostyFriend.xBaseStats.iMaxHP && xView.xGUIStuff.xFrostyFriend.xBaseStats.iHP > 0)
                    {
                        NPC npc = xView.xGUIStuff.xFrostyFriend;
                        float fOffset = 0f;
                        float fOffX = 0f;
                        // fOffset is subtracted from the 21-pixel lift. Lv2's -4 puts the bar 25
                        // pixels above the pet, and Lv3's +27 puts it 6 pixels below its position.
                        if (npc.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv2)
                        {
                            fOffset -= 4;
                        }
                        else if (npc.enType == NPCCodex.NPCTypes.CombatPet_IceGolemLv3)
                        {
                            fOffset += 27;
                            // The direct cast throws InvalidCastException if a Lv3 pet's behaviour
                            // is not a FrostyFriendBaseAI. When bGonnaDie is set, the bar moves 20
                            // pixels sideways, to the left for direction 1.
                            if (((Behaviours.FrostyFriendBaseAI)npc.xBehaviour).bGonnaDie == true)
                            {
                                if (npc.byAnimationDirection == 1)
                                    fOffX = -20f;
                                else
                                    fOffX = 20f;
                            }
                        }
                        float fAlpha = 1f;
                        // fOffX is subtracted from the 10-pixel left shift: -20 gives 30 pixels
                        // left, and 20 gives 10 pixels right.
                        Vector2 v2BarPos = Utility.Vector2_ToInts(npc.xTransform.v2Pos - xCamera.v2TopLeft) - new Vector2(10 - fOffX, 21 - fOffset);
                        int iProgress = (int)(15f * (npc.xBaseStats.iHP / (float)npc.xBaseStats.iMaxHP));

                        spriteBatch.Draw(txShieldBar, v2BarPos + v2Shake, null, Color.White * fAlpha);
                        spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + v2Shake + new Vector2(1, 5), new Rectangle(0, 0, 17, 1), Color.Black * fAlpha);
                        spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + v2Shake + new Vector2(2, 2), new Rectangle(0, 0, iProgress, 1), Color.Red * fAlpha);
                    }
                }
            }
        }

        /// <summary>
        /// Null slots draw nothing. Item slots are drawn on every pass with iPass passed through,
        /// while spell slots are drawn only on pass 0, so calling with other passes cannot draw a
        /// spell icon twice.
        /// </summary>
        static public void RenderQuickSlot(SpriteBatch spriteBatch, Vector2 v2Pos, Equipment.QuickSlot xQuickslot, PlayerView xView, int iPass = 0)
        {
            if (xQuickslot.enType == Equipment.QuickSlot.Type.Null)
                return;

            if (xQuickslot.enType == Equipment.QuickSlot.Type.Item)
            {
                __RenderItemslot(spriteBatch, v2Pos, xQuickslot as Equipment.ItemSlot, xView, iPass);
            }
            else if (iPass == 0)
            {
                __RenderSpellslot(spriteBatch, v2Pos, xQuickslot as Equipment.SpellSlot, xView);
            }
        }

        /// <summary>
        /// The spell's prerequisite check picks one of five icon styles. A result outside these
        /// five draws no icon, though the barrier and summon overlays below can still draw. The
        /// result is stored at the end, so the next call can see a change from NotEnoughMana to
        /// Eligible.
        /// </summary>
        static public void __RenderSpellslot(SpriteBatch spriteBatch, Vector2 v2Pos, Equipment.SpellSlot xSpellslot, PlayerView xView)
        {
            SpellDescription spell = xSpellslot.xSpellDescription;
            ISpellActivation.PrereqConditionsMet xResult = spell.GetActivation().ComparePrerequisites(xView);

            Vector2 v2OffsetPos = v2Pos;
            if (xResult == ISpellActivation.PrereqConditionsMet.Eligible)
            {
                // Mana becoming enough since the last call starts the white flash at counter 1.
                if (xSpellslot.enPrereqMetLastFrame == ISpellActivation.PrereqConditionsMet.NotEnoughMana)
                {
                    xSpellslot.iSpellReadyCounter = 1;
                }

                if (xSpellslot.iSpellReadyCounter > 0)
                {
                    // The batch is ended so it can restart with the FlashWhite effect. WhiteGrade
                    // must be set before Begin, because Begin takes the effect for the whole
                    // batch.
                    spriteBatch.End();

                    SpriteEffectWrapper whiteEffect = Program.GetTheGame().dsxEffects["FlashWhite"];
                    float fWhiteGrade = 1f;
                    // Counts 1 to 5 ramp up as count / 6, counts 6 to 10 stay at 1, and counts 11
                    // to 13 ramp down: 11 gives 0.75 and 13 gives 0.25.
                    if (xSpellslot.iSpellReadyCounter < 6)
                        fWhiteGrade = xSpellslot.iSpellReadyCounter / 6f;
                    else if (xSpellslot.iSpellReadyCounter > 10)
                        fWhiteGrade = 1f - (xSpellslot.iSpellReadyCounter - 10) / 4f;
                    whiteEffect.xEffect.Parameters["WhiteGrade"].SetValue(fWhiteGrade);

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, whiteEffect.xEffect);
                }

                Texture2D iconTexture = spell.txSmallIcon;
                // The origin is half the icon size, rounded, so v2Pos is the icon's centre.
                spriteBatch.Draw(iconTexture, v2OffsetPos * 1f, null, Color.White, 0f, Utility.Vector2_ToInts(new Vector2(iconTexture.Width, iconTexture.Height) / 2f), 1f, SpriteEffects.None, 0f);

                if (xSpellslot.iSpellReadyCounter > 0)
                {
                    // The effect-free batch is restored before the counter moves on. The counter
                    // resets to 0 at 14, so the flash lasts 13 draws.
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);

                    xSpellslot.iSpellReadyCounter++;
                    if (xSpellslot.iSpellReadyCounter >= 14)
                        xSpellslot.iSpellReadyCounter = 0;
                }
            }
            else if (xResult == ISpellActivation.PrereqConditionsMet.NotEnoughMana)
            {
                // With too little mana the icon is drawn 90% desaturated in its own batch, then
                // the plain batch is restarted.
                spriteBatch.End();

                SpriteEffectWrapper desaturateEffect = Program.GetTheGame().dsxEffects["Desaturate"];
                Program.GetTheGame().dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(0.9f);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, desaturateEffect.xEffect);

                Texture2D iconTexture = spell.txSmallIcon;
                spriteBatch.Draw(iconTexture, v2OffsetPos * 1f, null, Color.White, 0f, Utility.Vector2_ToInts(new Vector2(iconTexture.Width, iconTexture.Height) / 2f), 1f, SpriteEffects.None, 0f);

                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
            else if (xResult == ISpellActivation.PrereqConditionsMet.OnCooldown)
            {
                // Cooldown uses the same 90% desaturation, with the remaining time written over
                // the icon before the plain batch is restored.
                spriteBatch.End();

                SpriteEffectWrapper desaturateEffect = Program.GetTheGame().dsxEffects["Desaturate"];
                Program.GetTheGame().dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(0.9f);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, desaturateEffect.xEffect);

                Texture2D iconTexture = spell.txSmallIcon;
                spriteBatch.Draw(iconTexture, v2OffsetPos * 1f, null, Color.White, 0f, Utility.Vector2_ToInts(new Vector2(iconTexture.Width, iconTexture.Height) / 2f), 1f, SpriteEffects.None, 0f);

                string cooldownText = "";

                if (spell.enSpellType == SpellCodex.SpellTypes._Magic_Support_Barrier)
                {
                    // The barrier keeps its own cooldown counter. The other spells read
                    // deniSpellsOnCooldown for their spell type. The value is divided by 60 and
                    // rounded to one decimal.
                    cooldownText = Math.Round((float)(xView.xEntity.iBarrierCastCooldown / 60f), 1).ToString();
                }
                else
                {
                    cooldownText = Math.Round((float)(xView.xEntity.deniSpellsOnCooldown[spell.enSpellType].value / 60f), 1).ToString();
                }

                // Whole numbers come back without a decimal part, like "2" or "12", and get ".0"
                // added. So 120 gives "2.0s" and 90 gives "1.5s". ToString follows the current
                // culture's decimal separator.
                if (cooldownText.Length <= 2)
                {
                    cooldownText += ".0";
                }
                cooldownText += "s";

                // The text origin is half its measured size, so it is centred on the icon.
                Program.game._RenderMaster_RenderTextWithOutline(fontHPMP, cooldownText, v2OffsetPos, Utility.Vector2_ToInts(fontHPMP.MeasureString(cooldownText) / 2f), 1f, Color.White, Color.Black, false);

                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }
            else if (xResult == ISpellActivation.PrereqConditionsMet.NotEligible_NeedTwoHands)
            {
                // A two-hand requirement draws the icon at 60% opacity with the tx2HPreReq marker
                // over it. Taking 4 off the marker's width before halving moves its origin, so the
                // marker sits 2 pixels right of centre.
                Texture2D iconTexture = spell.txSmallIcon;
                spriteBatch.Draw(iconTexture, v2OffsetPos, null, Color.White * 0.6f, 0f, Utility.Vector2_ToInts(new Vector2(iconTexture.Width, iconTexture.Height) / 2f), 1f, SpriteEffects.None, 0f);

                Texture2D texture = tx2HPreReq;
                spriteBatch.Draw(texture, v2OffsetPos, null, Color.White * 1f, 0f, Utility.Vector2_ToInts(new Vector2(texture.Width - 4, texture.Height) / 2f), 1f, SpriteEffects.None, 0f);
            }
            else if (xResult == ISpellActivation.PrereqConditionsMet.NotEligible_NeedOneHand)
            {
                // Same as the two-hand case, using the one-hand marker.
                Texture2D iconTexture = spell.txSmallIcon;
                spriteBatch.Draw(iconTexture, v2OffsetPos, null, Color.White * 0.6f, 0f, Utility.Vector2_ToInts(new Vector2(iconTexture.Width, iconTexture.Height) / 2f), 1f, SpriteEffects.None, 0f);

                Texture2D texture = tx1HPreReq;
                spriteBatch.Draw(texture, v2OffsetPos, null, Color.White * 1f, 0f, Utility.Vector2_ToInts(new Vector2(texture.Width - 4, texture.Height) / 2f), 1f, SpriteEffects.None, 0f);
            }

            // Render barrier cooldown on top of stuff
            if (spell.enSpellType == SpellCodex.SpellTypes._Magic_Support_Barrier && xView.xEntity.iBarrierCastCooldown > 0 && CAS.NumberOfPlayers == 1)
            {
                // In single-player only, a barrier still on cooldown is drawn desaturated with its
                // seconds left, whatever the prerequisite result above.
                spriteBatch.End();

                SpriteEffectWrapper desaturateEffect = Program.GetTheGame().dsxEffects["Desaturate"];
                Program.GetTheGame().dsxEffects["Desaturate"].xEffect.Parameters["Desaturation"].SetValue(0.9f);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null, desaturateEffect.xEffect);

                Texture2D iconTexture = spell.txSmallIcon;
                spriteBatch.Draw(iconTexture, v2OffsetPos * 1f, null, Color.White, 0f, Utility.Vector2_ToInts(new Vector2(iconTexture.Width, iconTexture.Height) / 2f), 1f, SpriteEffects.None, 0f);

                string cooldownText = "";
                // Same text format as above: 60 gives "1.0s" and 45 gives "0.8s".
                cooldownText = Math.Round((float)(xView.xEntity.iBarrierCastCooldown / 60f), 1).ToString();
                if (cooldownText.Length <= 2)
                {
                    cooldownText += ".0";
                }
                cooldownText += "s";

                Program.game._RenderMaster_RenderTextWithOutline(fontHPMP, cooldownText, v2OffsetPos, Utility.Vector2_ToInts(fontHPMP.MeasureString(cooldownText) / 2f), 1f, Color.White, Color.Black, false);

                spriteBatch.End();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, null);
            }

            // Render frosty friend's health
            if (xSpellslot.enSpellType == SpellCodex.SpellTypes._Magic_Ice_FrostyFriend && xView.xViewStats.denfHPOfSummons.ContainsKey(SpellCodex.SpellTypes._Magic_Ice_FrostyFriend) && xView.xViewStats.denfHPOfSummons[SpellCodex.SpellTypes._Magic_Ice_FrostyFriend] < 1f)
            {
                // The summon's HP ratio comes from denfHPOfSummons and is shown only below 1. The
                // bar is placed 10 pixels up and left of the slot centre, with no shake or fade.
                Vector2 v2BarPos = v2Pos + new Vector2(-10f, -10f);
                int iProgress = (int)(15f * xView.xViewStats.denfHPOfSummons[SpellCodex.SpellTypes._Magic_Ice_FrostyFriend]);

                spriteBatch.Draw(txShieldBar, v2BarPos, null, Color.White);
                spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + new Vector2(1, 5), new Rectangle(0, 0, 17, 1), Color.Black);
                spriteBatch.Draw(RenderMaster.txNoTex, v2BarPos + new Vector2(2, 2), new Rectangle(0, 0, iProgress, 1), Color.Red);
            }

            // This is stored only after drawing, so the eligibility check above compares against
            // the previous call's result.
            xSpellslot.enPrereqMetLastFrame = xResult;
        }
    }
}

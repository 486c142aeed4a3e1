/*
 * Advances the HUD's timers and eased display values by one step per Update call. It reads player
 * state through xView and writes most results back into xView.xGUIStuff, plus the shared alpha in
 * Program.game.fHUDRenderAlpha. Money, SP and spell-charge readouts creep toward their true
 * values, so the drawn numbers roll instead of jumping. Signed counters drive the fades and the
 * menu open and close slides, while queues of new equipment, trophies and bag-of-tricks messages
 * are used up one head item at a time. The five celebration animations share one else-if chain, so
 * at most one of them advances per call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SoG
{
    public partial class HudRenderComponent : RenderComponent
    {
        /// <summary>
        /// Every counter here moves by a fixed step per call, so every duration below is counted in
        /// calls to this method. Calling it more or less often speeds up or slows every HUD
        /// animation together.
        /// </summary>
        public override void Update() 
        {
            // theGame is only read for the room-clear sound cue; the rest of the method reaches
            // the game through Program directly.
            Game1 theGame = Program.game;

            /* Count down the appear timers of the status effect icons. */
            foreach(KeyValuePair<BaseStats.StatusEffectSource,Cint> kvp in this.deniBufftimerAppear)
            {
                // Assigning through kvp.Value compiles only because Cint is a reference type. The
                // stored object itself is decremented, so the dictionary is not modified during
                // enumeration, and each icon's timer stops at 0.
                if (kvp.Value.i > 0) kvp.Value.i--; //Count down to 0.
            }
            // Falls by one per call and stays at 0 once there.
            if (this.iPressEscAlphaTracker > 0) this.iPressEscAlphaTracker--;

            /* Cooldown before the bag of tricks may comment again on having no camera subject. */
            if (xView.xGUIStuff.iBagCommentOnNoCameraSubjectCooldown > 0) xView.xGUIStuff.iBagCommentOnNoCameraSubjectCooldown--;

            // Low EP display timer.
            if (this.xView.xGUIStuff.iLowEPDisplay < 100) this.xView.xGUIStuff.iLowEPDisplay++;

            /* The quest update counter runs while no cutscene plays. */
            if (iQuestUpdateCounter > 0)
            {
                //During a cutscene, the counter is reset once both quest update counters have started.
                if (Program.game.xCutsceneMaster.bInCutscene)
                {
                    // During a cutscene the counter is frozen, and once both it and
                    // iQuestUpdateTextCounter are past 1 the notice is cleared. A counter still at
                    // 1 waits out the cutscene and then starts counting. Outside cutscenes nothing
                    // here caps it.
                    if (iQuestUpdateCounter > 1 && iQuestUpdateTextCounter > 1) this.iQuestUpdateCounter = 0;
                }
                else iQuestUpdateCounter++;
            }

            // Adjust the money display toward the actual held money.
            int iMoneyShow = xView.xInventory.GetMoney();

            // Each check below reads the already raised value, so the step grows with the gap.
            // Display 0 and money 2000 goes 1, 3, 6, 14, 64, a step of 64; money 50 stops at 6; a
            // gap of 7 or less moves one per call. Every extra step needs a gap larger than
            // itself, so the display never passes the target.
            if (this.xView.xGUIStuff.iDisplayGold < iMoneyShow) 
            {
                // The first unit always applies, so any shortfall closes by at least one per call.
                this.xView.xGUIStuff.iDisplayGold++;
                if (this.xView.xGUIStuff.iDisplayGold < iMoneyShow - 7) this.xView.xGUIStuff.iDisplayGold += 2;
                if (this.xView.xGUIStuff.iDisplayGold < iMoneyShow - 30) this.xView.xGUIStuff.iDisplayGold += 3;
                if (this.xView.xGUIStuff.iDisplayGold < iMoneyShow - 100) this.xView.xGUIStuff.iDisplayGold += 8;
                if (this.xView.xGUIStuff.iDisplayGold < iMoneyShow - 1000) this.xView.xGUIStuff.iDisplayGold += 50;
            }
            else if (this.xView.xGUIStuff.iDisplayGold > iMoneyShow) 
            {
                // This mirrors the rise for money that dropped: the display falls by 1 to 64 per
                // call with the same thresholds and likewise stops exactly at the held amount.
                this.xView.xGUIStuff.iDisplayGold--;
                if (this.xView.xGUIStuff.iDisplayGold > iMoneyShow + 7) this.xView.xGUIStuff.iDisplayGold -= 2;
                if (this.xView.xGUIStuff.iDisplayGold > iMoneyShow + 30) this.xView.xGUIStuff.iDisplayGold -= 3;
                if (this.xView.xGUIStuff.iDisplayGold > iMoneyShow + 100) this.xView.xGUIStuff.iDisplayGold -= 8;
                if (this.xView.xGUIStuff.iDisplayGold > iMoneyShow + 1000) this.xView.xGUIStuff.iDisplayGold -= 50;
            }

            // HUD fading.
            float ffFadeViaSpan = 40.0f;

            /* iHUDFadeCounter is 0 if not fading. It is positive if fading in and negative if fading out. */
            if (this.iHUDFadeCounter > 0)
            {
                // The counter is raised before the division, so a counter started at 1 gives alpha
                // 2/40 = 0.05 on the first call.
                this.iHUDFadeCounter++;
                // An int divided by the float span gives a fractional alpha, not an integer
                // division that would stay 0 until the end.
                float fADD = iHUDFadeCounter / ffFadeViaSpan;
                // Alpha is only ever raised here, so a fade-in that starts while the HUD is
                // already partly visible does not dim it first.
                if (fADD > Program.game.fHUDRenderAlpha) Program.game.fHUDRenderAlpha = fADD;

                // The fade ends on the call where the counter equals 40, which is when alpha
                // reaches 40/40 = 1.0.
                if (ffFadeViaSpan == iHUDFadeCounter) iHUDFadeCounter = 0;
            }
            else if (this.iHUDFadeCounter < 0)
            {
                // The fade-out drives the counter further negative; its magnitude is the number of
                // calls spent fading.
                this.iHUDFadeCounter--;
                // For example, a counter of -1 becomes -2, so iHIDE is 2 and the alpha target is 1
                // - 2/40 = 0.95.
                int iHIDE = iHUDFadeCounter * -1;
                float fHIDE = iHIDE / ffFadeViaSpan;
                fHIDE = 1.0f - fHIDE;   //Invert, so the alpha decreases while fading out.

                // Alpha is only lowered here, so a HUD already dimmer than the target stays as it
                // is.
                if (fHIDE < Program.game.fHUDRenderAlpha) Program.game.fHUDRenderAlpha = fHIDE;

                // Once the magnitude reaches 40 the target is 1 - 40/40 = 0, and resetting the
                // counter to 0 stops both fade branches.
                if (iHIDE >= ffFadeViaSpan)
                {
                    iHUDFadeCounter = 0;
                }
            }
            // Sub menus goes here.
            if (this.xView.xGUIStuff.iSummonMenu > 0 && this.xView.xGUIStuff.iSummonMenu < 10)
            {
                // Opening slide: a counter set to 1 climbs to 10 and then holds there while the
                // menu is open.
                this.xView.xGUIStuff.iSummonMenu++;
            }
            else if (this.xView.xGUIStuff.iSummonMenu < 0)
            {
                // Closing drives the counter negative; at -10 it returns to 0, the closed state.
                this.xView.xGUIStuff.iSummonMenu--;
                if (this.xView.xGUIStuff.iSummonMenu <= -10)
                {
                    this.xView.xGUIStuff.iSummonMenu = 0;
                    // The summon choice is cleared only once the close slide has finished, so the
                    // next opening starts from 0.
                    this.xView.xGUIStuff.iChosenSummonThing = 0;
                }
            }

            // This follows the same open and close cycle as the summon menu: it counts up to 10
            // and holds, or counts down to -10 and resets.
            if (this.xView.xGUIStuff.iPotionMenu > 0 && this.xView.xGUIStuff.iPotionMenu < 10)
            {
                this.xView.xGUIStuff.iPotionMenu++;
            }
            else if (this.xView.xGUIStuff.iPotionMenu < 0)
            {
                this.xView.xGUIStuff.iPotionMenu--;
                if (this.xView.xGUIStuff.iPotionMenu <= -10)
                {
                    this.xView.xGUIStuff.iPotionMenu = 0;
                    // As with the summon menu, the potion selection resets only after the close
                    // slide completes.
                    this.xView.xGUIStuff.iChosenPotion = 0;
                }
            }

            // Counts up to 120 and stops there.
            if (this.xView.xGUIStuff.iNoShieldDelay < 120) this.xView.xGUIStuff.iNoShieldDelay++;
            // Counts up without limit once it is 0 or above; a negative value leaves it idle. This
            // if ends at its semicolon, so the braced block that follows is a plain scope and runs
            // on every call.
            if (this.xView.xGUIStuff.iLevelUpReminder >= 0) xView.xGUIStuff.iLevelUpReminder++;
            {
                //New equipment notice timers.
                if (!Program.game.xShopMenu.bInMenu && !Program.game.xCutsceneMaster.bInCutscene && this.xView.xGUIStuff.xBag.iDisplayTimeLeft <= 0)
                {
                    // Equipment notices advance only outside the shop menu and cutscenes, and
                    // while no bag-of-tricks message is showing. That bag timer is counted down
                    // later in this same call. Each notice belongs to the head of lenNewEquips.
                    if (this.xView.xGUIStuff.lenNewEquips.Count > 0)
                    {
                        // Counts calls for the head item's notice only; later items wait their
                        // turn.
                        this.xView.xGUIStuff.iNewEquipmentCounter++;
                        // The equipped sub-notice advances only once it is already positive.
                        if (this.xView.xGUIStuff.iNewEquipmentEquippedNotice > 0) this.xView.xGUIStuff.iNewEquipmentEquippedNotice++;
                        // At the 15th call the head item is checked once, passed by its item
                        // description together with EquipSlot.Head and the auto-equip flag.
                        if (this.xView.xGUIStuff.iNewEquipmentCounter == 15)
                        {
                            Inventory.PreviewPair ppCheckIfBad = new Inventory.PreviewPair(this.xView,
                                ItemCodex.GetItemDescription(this.xView.xGUIStuff.lenNewEquips[0]), Equipment.EquipSlot.Head,
                                this.xView.xGUIStuff.bNewEquipmentWasAutoEquipped);

                            // A worse item jumps from 15 to 260, so it is dropped after 110 more
                            // calls: about 125 calls in all instead of 370.
                            if (ppCheckIfBad.IsObjectivelyWorse())
                            {
                                //Objectively worse equipment skips ahead in the notice.
                                this.xView.xGUIStuff.iNewEquipmentCounter = 260;
                            }
                        }

                        // At 370 the head item is dropped, and the counter, sub-notice and
                        // auto-equip flag are cleared, so the next queued item starts from zero.
                        if (this.xView.xGUIStuff.iNewEquipmentCounter >= 370)
                        {
                            // Removing index 0 shifts the remaining items forward, so the list
                            // behaves as a first-in, first-out queue.
                            this.xView.xGUIStuff.lenNewEquips.RemoveAt(0);
                            this.xView.xGUIStuff.iNewEquipmentCounter = 0;
                            this.xView.xGUIStuff.iNewEquipmentEquippedNotice = 0;
                            this.xView.xGUIStuff.bNewEquipmentWasAutoEquipped = false;
                        }
                    }
                    else if (this.xView.xGUIStuff.iQuickLevelGo > 0) 
                    {
                        // This advances only while no equipment notice is pending and once it has
                        // been started; nothing here caps it.
                        this.xView.xGUIStuff.iQuickLevelGo++;
                    }
                }

                // Every notice animation below pauses while the in-game menu or a dialogue is
                // open, and its counter keeps its value until both close.
                if (!Program.GetTheGame().xInGameMenu.bInGameMenu && !Program.GetTheGame().xDialogueSystem.bInDialogue)
                {
                    #region Glitter card motion stuff.
                    /* QUEST COMPLETED */
                    if (this.xView.xGUIStuff.iQuestCompletedCounter > 0)
                    {
                        // Only the first positive counter in this else-if chain advances on each
                        // call. This method resets only the trophy counter, so a card, trophy,
                        // teleport or rogue-shop notice waits until every earlier counter is 0.
                        this.xView.xGUIStuff.iQuestCompletedCounter++;
                        // The sound plays once, on the 10th call.
                        if (this.xView.xGUIStuff.iQuestCompletedCounter == 10)
                        {
                            Program.GetTheGame().xSoundSystem.PlayInterfaceCue("QuestCompleted");
                        }
                        if (!Program.GetTheGame().xInGameMenu.bInGameMenu)
                        {
                            // Sparks appear at this point plus a random offset of -105 to 107 in x
                            // and -40 to 69 in y, since Next(n) returns 0 to n-1.
                            Vector2 vlc = new Vector2(320, 285);
                            // The counter is copied to a float to compare it with the phase
                            // limits; % 3 and % 5 stay exact on these whole numbers.
                            float vCOM = xView.xGUIStuff.iQuestCompletedCounter;
                            float phaseI = 15;
                            float phaseII = 20;
                            float phaseIII = 40;
                            float phaseIV = 200;
                            Game1 game = Program.GetTheGame();
                            Vector2 vCONST = new Vector2(0, -0.6f);

                            // Nothing spawns before call 15.
                            if (vCOM >= phaseI)
                            {
                                if (vCOM < phaseII)
                                {
                                    // From 15 to 19 the value is below 20, so this test holds.
                                    // Three sparks, one of each glitter kind, are added per call,
                                    // 15 in all.
                                    if (vCOM < 35)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterA_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                    else if (vCOM % 3 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                                else if (vCOM < phaseIII)
                                {
                                    // From 20 to 39 one spark is added on each multiple of 3 (21,
                                    // 24, up to 39), seven sparks in all.
                                    if (vCOM % 3 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                                else if (vCOM < phaseIV)
                                {
                                    // From 40 to 199 sparks spawn only on multiples of 5 below 100
                                    // (40, 45, up to 95), twelve in all; from 100 on nothing is
                                    // added.
                                    if (vCOM < 100 && vCOM % 5 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                            }
                        }
                    }
                    /* CARD FLASH */
                    else if (this.xView.xGUIStuff.iGotCardCounter > 0)
                    {
                        // Same spark schedule as the quest notice, centred 11 units lower at (320,
                        // 296).
                        this.xView.xGUIStuff.iGotCardCounter++;
                        if (!Program.GetTheGame().xInGameMenu.bInGameMenu)
                        {
                            Vector2 vlc = new Vector2(320, 296);
                            float vCOM = xView.xGUIStuff.iGotCardCounter;
                            float phaseI = 15;
                            float phaseII = 20;
                            float phaseIII = 40;
                            float phaseIV = 200;
                            Game1 game = Program.GetTheGame();
                            Vector2 vCONST = new Vector2(0, -0.6f);

                            if (vCOM >= phaseI)
                            {
                                if (vCOM < phaseII)
                                {
                                    if (vCOM < 35)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterA_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                    else if (vCOM % 3 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                                else if (vCOM < phaseIII)
                                {
                                    if (vCOM % 3 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                                else if (vCOM < phaseIV)
                                {
                                    if (vCOM < 100 && vCOM % 5 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                            }
                        }
                    }
                    /* TROPHY EARN */
                    else if (this.xView.xGUIStuff.iTrophyGetCounter > 0)
                    {
                        // Same schedule as the card flash, with one more phase that ends the
                        // notice.
                        this.xView.xGUIStuff.iTrophyGetCounter++;
                        if (!Program.GetTheGame().xInGameMenu.bInGameMenu)
                        {
                            Vector2 vlc = new Vector2(320, 296);
                            float vCOM = xView.xGUIStuff.iTrophyGetCounter;
                            float phaseI = 15;
                            float phaseII = 20;
                            float phaseIII = 40;
                            float phaseIV = 200;
                            // Calls 200 to 239 add nothing; at 240 the trophy notice ends.
                            float phaseV = 240;
                            Game1 game = Program.GetTheGame();
                            Vector2 vCONST = new Vector2(0, -0.6f);

                            if (vCOM >= phaseI)
                            {
                                if (vCOM < phaseII)
                                {
                                    if (vCOM < 35)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterA_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                    else if (vCOM % 3 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                                else if (vCOM < phaseIII)
                                {
                                    if (vCOM % 3 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                                else if (vCOM < phaseIV)
                                {
                                    if (vCOM < 100 && vCOM % 5 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213) - 105, game.randomInVisual.Next(110) - 40), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                                else if (vCOM >= phaseV)
                                {
                                    // The counter returns to 0 first, so the chain can move on to
                                    // later notices if the queue is empty.
                                    this.xView.xGUIStuff.iTrophyGetCounter = 0;

                                    Trophies.Trophy troNext = null;
                                    // The next queued trophy, if any, is removed from the front
                                    // and handed to SetTrophyCompleted, so trophies show one after
                                    // another in queue order.
                                    if (this.xView.xGUIStuff.lxTrophyQueue.Count > 0)
                                    {
                                        troNext = this.xView.xGUIStuff.lxTrophyQueue[0];
                                        this.xView.xGUIStuff.lxTrophyQueue.RemoveAt(0);
                                        this.xView.xGUIStuff.SetTrophyCompleted(troNext);
                                    }
                                }
                            }
                        }
                    }
                    /* NEW TELEPORT UNLOCKED */
                    else if (this.xView.xGUIStuff.iTeleportUnlockCounter > 0)
                    {
                        // This uses the same phase limits and spark counts as the notices above,
                        // but there is no sound, and nothing in this method resets the counter.
                        this.xView.xGUIStuff.iTeleportUnlockCounter++;
                        if (!Program.GetTheGame().xInGameMenu.bInGameMenu)
                        {
                            Vector2 vlc = new Vector2(215, 281);
                            float vCOM = xView.xGUIStuff.iTeleportUnlockCounter;
                            float phaseI = 15;
                            float phaseII = 20;
                            float phaseIII = 40;
                            float phaseIV = 200;
                            Game1 game = Program.GetTheGame();
                            Vector2 vCONST = new Vector2(0, -0.6f);

                            if (vCOM >= phaseI)
                            {
                                if (vCOM < phaseII)
                                {
                                    if (vCOM < 35)
                                    {
                                        // Unlike the centred notices above, offsets here run from
                                        // 0 to 212 in x and 0 to 39 in y, so the sparks fill a box
                                        // whose top-left corner is (215, 281).
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterA_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                    else if (vCOM % 3 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                                else if (vCOM < phaseIII)
                                {
                                    if (vCOM % 3 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                                else if (vCOM < phaseIV)
                                {
                                    if (vCOM < 100 && vCOM % 5 == 0)
                                    {
                                        game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                    }
                                }
                            }
                        }
                    }
                    /* NEW IN ROGUE LIKE SHOP */
                    else if (this.xView.xGUIStuff.iNewFromRogueCounter > 0)
                    {
                        // A rogue-shop notice still at 1 waits while a cutscene plays; once past 1
                        // it keeps advancing through cutscenes.
                        if (!Program.game.xCutsceneMaster.bInCutscene || this.xView.xGUIStuff.iNewFromRogueCounter > 1)
                        {
                            this.xView.xGUIStuff.iNewFromRogueCounter++;
                            if (!Program.GetTheGame().xInGameMenu.bInGameMenu)
                            {
                                // Same spark box as the teleport notice, 40 units lower.
                                Vector2 vlc = new Vector2(215, 321);
                                float vCOM = xView.xGUIStuff.iNewFromRogueCounter;
                                float phaseI = 15;
                                float phaseII = 20;
                                float phaseIII = 40;
                                float phaseIV = 200;
                                Game1 game = Program.GetTheGame();
                                Vector2 vCONST = new Vector2(0, -0.6f);

                                if (vCOM >= phaseI)
                                {
                                    if (vCOM < phaseII)
                                    {
                                        if (vCOM < 35)
                                        {
                                            game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterA_GuiLayer, vCONST, 100));
                                            game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                            game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                        }
                                        else if (vCOM % 3 == 0)
                                        {
                                            game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterB_GuiLayer, vCONST, 100));
                                            game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                        }
                                    }
                                    else if (vCOM < phaseIII)
                                    {
                                        if (vCOM % 3 == 0)
                                        {
                                            game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                        }
                                    }
                                    else if (vCOM < phaseIV)
                                    {
                                        if (vCOM < 100 && vCOM % 5 == 0)
                                        {
                                            game._EffectMaster_AddEffect(new _Effect_MovingAnimated(vlc + new Vector2(game.randomInVisual.Next(213), game.randomInVisual.Next(40)), SortedAnimated.SortedAnimatedEffects.Card_GlitterC_GuiLayer, vCONST, 100));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    // This sits outside the else-if chain, so the room-clear sequence runs
                    // alongside whichever notice is active.
                    if (this.xView.xGUIStuff.iRoomClearCounter > 0)
                    {
                        this.xView.xGUIStuff.iRoomClearCounter++;

                        // The cue fires at 30, and the score is paid 20 calls later, at 50.
                        int iScorePhase = 30;
                        int iSpaceIn = 20 + iScorePhase;
                        int iTimeIn = 150 + iScorePhase;
                        int iTimeOut = 210 + iScorePhase;

                        // Arena practice adds 600 calls only to the in and out times; the cue and
                        // the score still come at 30 and 50.
                        if (CAS.RogueLikeSession.bInArenaPractice)
                        {
                            iTimeIn += 600;
                            iTimeOut += 600;
                        }

                        int iNOW = this.xView.xGUIStuff.iRoomClearCounter;
                        // This is reached once: from 240 on the counter is pinned, so 30 and 50
                        // never come round again.
                        if (iNOW == iScorePhase)
                        {
                            theGame.xSoundSystem.PlayInterfaceCue("BossIntroduction_Fight");
                        }

                        if (this.xView.xGUIStuff.iRoomClearCounter == iSpaceIn)
                        {
                            // Zeroing the reserved score after adding it keeps the room from
                            // paying out twice.
                            if (Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore > 0)
                            {
                                //Award the reserved room score.

                                Program.game._RogueLike_AddScore(Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore, "Room Clear");

                                //Prevent further.
                                Program.game.xGameSessionData.xRogueLikeSession.xCurrentRoom.iReservedScore = 0;
                            }
                        }

                        // Each call raises the counter to 241 and pins it back to 240. The
                        // sequence holds its final state for as long as the counter stays
                        // positive.
                        if (this.xView.xGUIStuff.iRoomClearCounter >= 240)
                        {
                            this.xView.xGUIStuff.iRoomClearCounter = 240;
                        }
                    }
                }
            }
            {
                // Current SP.
                int iSP = this.xView.xEntity.xBaseStats.iEP;

                // Move the SP display toward the current SP.
                {
                    // Stays 0 when no spell is charging, which lets the charge readout shrink back
                    // to nothing.
                    int iSPChargeCost = 0;
                    // The display moves 2 per call and is clamped: display 10 with EP 7 shows 8,
                    // then 7 rather than 6. It tracks full EP, before any charge cost is taken
                    // off.
                    if (this.iCurrentSPDisplay > iSP) 
                    {
                        this.iCurrentSPDisplay -= 2;
                        if (this.iCurrentSPDisplay < iSP) this.iCurrentSPDisplay = iSP;
                    }
                    else if (this.iCurrentSPDisplay < iSP) 
                    {
                        this.iCurrentSPDisplay += 2;
                        if (this.iCurrentSPDisplay > iSP) this.iCurrentSPDisplay = iSP;
                    }

                    if (this.xView.xEntity.xCurrentSpellCharge != null)
                    {
                        // Costs are indexed from charge level 1, so level 1 reads element 0. While
                        // a charge exists, its level must be between 1 and the list's length.
                        iSPChargeCost =
                            this.xView.xEntity.xCurrentSpellCharge.liSPCosts[this.xView.xEntity.xCurrentSpellCharge.iChargeLevel - 1];
                        iSP -= iSPChargeCost;
                    }

                    // The charge readout eases toward the current level's cost in steps of 2,
                    // clamped the same way: from 0 toward a cost of 5 it shows 2, 4, 5.
                    if (this.iCurrentSPDisplayCharge > iSPChargeCost)
                    {
                        this.iCurrentSPDisplayCharge -= 2;
                        if (this.iCurrentSPDisplayCharge < iSPChargeCost)
                            this.iCurrentSPDisplayCharge = iSPChargeCost;
                    }
                    else if (this.iCurrentSPDisplayCharge < iSPChargeCost)
                    {
                        this.iCurrentSPDisplayCharge += 2;
                        if (this.iCurrentSPDisplayCharge > iSPChargeCost)
                            this.iCurrentSPDisplayCharge = iSPChargeCost;
                    }


                    #region BagOfTricksDisplayTimer
                    /* Count down the display time of the bag of tricks.
                     * When it reaches 0, display the next item in the queue, if there is one. */
                    if (this.xView.xGUIStuff.xBag.iDisplayTimeLeft > 0)
                    {
                        // The remaining time falls by one while iFadeIn rises by one, so the two
                        // change together while a message shows.
                        this.xView.xGUIStuff.xBag.iDisplayTimeLeft--;
                        this.xView.xGUIStuff.xBag.iFadeIn++;

                        // The queue is drained only on the call where the timer steps from 1 to 0.
                        // Messages queued while it is already 0 are not started here.
                        if (this.xView.xGUIStuff.xBag.iDisplayTimeLeft == 0 && this.xView.xGUIStuff.lsQueuedBagTricks.Count > 0)
                        {
                            // Taking index 0 and then removing it gives first-in, first-out order.
                            string sCallBag = this.xView.xGUIStuff.lsQueuedBagTricks[0];
                            this.xView.xGUIStuff.lsQueuedBagTricks.RemoveAt(0);
                            // The next message is shown with the bTranslated flag of the one that
                            // just ended.
                            this.xView.xGUIStuff.SetBagOfTricks(sCallBag, this.xView.xGUIStuff.xBag.bTranslated);
                        }
                    }
                    #endregion

                    #region CotNanivaDisplayTimer
                    // Same countdown and fade-in as the bag of tricks, with no queue behind it.
                    if (this.xView.xGUIStuff.xNaniva.iDisplayTimeLeft > 0)
                    {
                        this.xView.xGUIStuff.xNaniva.iDisplayTimeLeft--;
                        this.xView.xGUIStuff.xNaniva.iFadeIn++;
                    }
                    #endregion
                }

            }
        }
    }
}

/*
 * Turns one player's input state for the current frame into in-dungeon actions. An open summon or
 * potion radial menu gets the first chance to claim a direction press, and it clears that press so
 * the movement code further down does not also act on it. Directions then set movement flags and
 * may turn a raised shield. R1 equips newly found gear, opens the quick-level menu or cycles the
 * tracked quest. Last, the code branches on dead, chicken or alive to run actions, quick slots,
 * replayed spell events and shield blocking. Several branches return early, which also skips the
 * replay-recording step at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region In the dungeon

        /// <summary>
        /// Local input handling
        /// </summary>
        public void _IngameInput_HandleInput(long iPlayerID, LocalInputHelper xInput)
        {
            // xBully is the player's entity, so most lines below read or write its input record,
            // render component and flags rather than the view.
            PlayerView xPlayer = dixPlayers[iPlayerID];
            PlayerEntity xBully = xPlayer.xEntity;

            bool L2BeforeTestShieldHandling = false;

            // During replay playback, the game input's control mode is copied from the replay
            // every frame. The keyboard or gamepad branches further down then follow whatever
            // device the recording used.
            if (CAS.PlayingReplay != null)			//during a replay, follow the input method used in the replay 
            {
                xInput_Game.enControlMode = CAS.PlayingReplay.enCurrentControlmode;
            }

            // The summon radial takes priority over the potion radial because of the else-if
            // below. It is handled only while a frosty friend exists, since every choice calls
            // into that summon's behaviour.
            if( xPlayer.xGUIStuff.iSummonMenu > 0 && xPlayer.xGUIStuff.xFrostyFriend != null )
            {
                // While the summon is already on its way out, all four choices are refused with
                // the error cue, including the desummon choice.
                bool bInDesummonMode = ((xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).bGonnaDie);
                //order summon to do something
                if (xInput.Up.bPressed)
                {
                    // The Up choice needs summon level 4 and a zero slam cooldown. Right needs
                    // level 3 or more, Left has no level check, and Down only needs the summon not
                    // to be leaving already.
                    if (xPlayer.xGUIStuff.iFrostySummonLevel == 4 && !bInDesummonMode && (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).iCooldownSlamSkill == 0)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                        // A network client only asks for the skill, while the host or a local game
                        // activates it directly. The same split appears in each of the four
                        // choices.
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).RequestSlam();
                        }
                        else
                        {
                            (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).ActivateSlam();
                        }

                        // iChosenSummonThing records which choice was made, using 4 for Up, 3 for
                        // Right, 2 for Left and 1 for Down, and it is set only when the choice
                        // succeeded.
                        xPlayer.xGUIStuff.iChosenSummonThing = 4;
                    }
                    else
                    {
                        xSoundSystem.PlayInterfaceCue("NoMana");
                    }

                    // Whether the choice succeeded or failed, the press is consumed. The code adds
                    // a button delay of 6 to both the menu and game inputs and clears this
                    // direction's pressed and held flags, so the direction block below neither
                    // moves nor turns the player. It then closes the menu by setting iSummonMenu
                    // to -1.
                    Program.game._Input_AddDelayToButtons(Program.game.xInput_Menu, Program.game.xInput_Game, 6);
                    xInput.Up.bPressed = false;
                    xInput.Up.bDown = false;
                    xPlayer.xGUIStuff.iSummonMenu = -1;
                }
                // More than one direction can be pressed in the same frame. Each of these four
                // if-blocks is independent, so the first choice to run closes the menu, and a
                // later block in the same frame still runs its own choice.
                if (xInput.Right.bPressed)
                {
                    if (xPlayer.xGUIStuff.iFrostySummonLevel >= 3 && !bInDesummonMode && (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).iCooldownOffenseSkill == 0)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).RequestOffenseBuff();
                        }
                        else
                        {
                            (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).ActivateOffenseBuff();
                        }

                        xPlayer.xGUIStuff.iChosenSummonThing = 3;
                    }
                    else
                    {
                        xSoundSystem.PlayInterfaceCue("NoMana");
                    }

                    Program.game._Input_AddDelayToButtons(Program.game.xInput_Menu, Program.game.xInput_Game, 6);
                    xInput.Right.bPressed = false;
                    xInput.Right.bDown = false;
                    xPlayer.xGUIStuff.iSummonMenu = -1;
                }
                if (xInput.Left.bPressed)
                {
                    if (!bInDesummonMode && (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).iCooldownDefenseSkill == 0)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).RequestDefenseBuff();
                        }
                        else
                        {
                            (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).ActivateDefensiveBuff();
                        }

                        xPlayer.xGUIStuff.iChosenSummonThing = 2;
                    }
                    else
                    {
                        xSoundSystem.PlayInterfaceCue("NoMana");
                    }

                    Program.game._Input_AddDelayToButtons(Program.game.xInput_Menu, Program.game.xInput_Game, 6);
                    xInput.Left.bPressed = false;
                    xInput.Left.bDown = false;
                    xPlayer.xGUIStuff.iSummonMenu = -1;
                }
                if (xInput.Down.bPressed)
                {
                    if (!bInDesummonMode)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                        {
                            (xPlayer.xGUIStuff.xFrostyFriend.xBehaviour as Behaviours.FrostyFriendBaseAI).RequestDesummon();
                        }
                        else
                        {
                            _Spells_DesummonFrostyFriend(xPlayer);
                        }

                        xPlayer.xGUIStuff.iChosenSummonThing = 1;                        
                    }
                    else
                    {
                        xSoundSystem.PlayInterfaceCue("NoMana");
                    }

                    Program.game._Input_AddDelayToButtons(Program.game.xInput_Menu, Program.game.xInput_Game, 6);
                    xInput.Down.bPressed = false;
                    xInput.Down.bDown = false;
                    xPlayer.xGUIStuff.iSummonMenu = -1;
                }
            }

            //this bit determines which potion to use, and checks whether the potion was pressed in the normal potion menu
            else if (xPlayer.xGUIStuff.iPotionMenu > 0 && xPlayer == xLocalPlayer)
            {
                L2BeforeTestShieldHandling = true;

                // A potion can be drunk only when the entity is in a state that can be cancelled
                // by a flash, an attack or a spell. Otherwise the choice gives the error cue.
                bool bCanUsePotion = (xPlayer.xEntity.bFlashCancelable || xPlayer.xEntity.bAttackCancelable || xPlayer.xEntity.bSpellCancelable);
                // The three directions map to equipped potion slots as Up to index 0, Left to
                // index 1 and Right to index 2. Each also requires iMaxPotions to reach that
                // slot's count, so with iMaxPotions of 2 only Up and Left can succeed. Down has no
                // potion.
                Inventory.EquippedPotion PotToUse = xPlayer.xInventory.lxEquippedPotions[0];

                if (xInput.Up.bPressed)
                {
                    if ((bCanUsePotion) && PotToUse.CanUse && xPlayer.xInventory.iMaxPotions >= 1)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                        // iChosenPotion stores the 1-based slot that was used, which is 1 here, 3
                        // for Right and 2 for Left.
                        xPlayer.xGUIStuff.iChosenPotion = 1;
                        _Player_UsePotion(xPlayer, PotToUse.enType);
                    }
                    else
                    {
                        xSoundSystem.PlayInterfaceCue("NoMana");
                    }

                    // As in the summon radial, the delay is applied and the direction press is
                    // consumed even when the potion could not be used, so the player does not turn
                    // or walk while picking.
                    Program.game._Input_AddDelayToButtons(Program.game.xInput_Menu, Program.game.xInput_Game, 6);
                    xInput.Up.bPressed = false;
                    xInput.Up.bDown = false;
                    xPlayer.xGUIStuff.iPotionMenu = -1;
                }

                PotToUse = xPlayer.xInventory.lxEquippedPotions[2];

                if (xInput.Right.bPressed)
                {
                    if ((bCanUsePotion) && PotToUse.CanUse && xPlayer.xInventory.iMaxPotions >= 3)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                        xPlayer.xGUIStuff.iChosenPotion = 3;
                        _Player_UsePotion(xPlayer, PotToUse.enType);
                    }
                    else
                    {
                        xSoundSystem.PlayInterfaceCue("NoMana");
                    }

                    Program.game._Input_AddDelayToButtons(Program.game.xInput_Menu, Program.game.xInput_Game, 6);
                    xInput.Right.bPressed = false;
                    xInput.Right.bDown = false;
                    xPlayer.xGUIStuff.iPotionMenu = -1;
                }
                PotToUse = xPlayer.xInventory.lxEquippedPotions[1];
                if (xInput.Left.bPressed)
                {
                    if ((bCanUsePotion) && PotToUse.CanUse && xPlayer.xInventory.iMaxPotions >= 2)
                    {
                        xSoundSystem.PlayInterfaceCue("Menu_Confirmed");
                        xPlayer.xGUIStuff.iChosenPotion = 2;
                        _Player_UsePotion(xPlayer, PotToUse.enType);
                    }
                    else
                    {
                        xSoundSystem.PlayInterfaceCue("NoMana");
                    }

                    Program.game._Input_AddDelayToButtons(Program.game.xInput_Menu, Program.game.xInput_Game, 6);
                    xInput.Left.bPressed = false;
                    xInput.Left.bDown = false;
                    xPlayer.xGUIStuff.iPotionMenu = -1;
                }
            }

            // The twilight check runs only for the local player, with this frame's input.
            if (CAS.LocalPlayer == xPlayer)
            {
                _IngameInput_CheckTwilight(xInput);
            }

            // byAnimationId keeps the direction pressed this frame as 0 up, 1 right, 2 down or 3
            // left. 4 means no direction was pressed. The shield code further down checks for that
            // value before turning the entity.
            byte byAnimationId = 4;

            // A direction press can turn an active shield animation only within the first 3 ticks
            // of that animation. Directions for which the entity has shield leniency get 20 ticks
            // instead.
            int iShieldCancelWindow = 3;

            int iMaxNormalShieldCancelWindow = 20;
            int iShieldCancelWindowToApply = 3;
            // The four direction blocks run in order Up, Right, Down, Left, so when several are
            // pressed in one frame the later one wins for byAnimationId and
            // byLastDirectionPressed. For example, Up and Left together leave 3.
            if (xInput.Up.bPressed)
            {
                if (xBully.DirectionHasShieldLeniency(Animation.DIRECTION_UP))
                {
                    iShieldCancelWindowToApply = iMaxNormalShieldCancelWindow;
                }
                else
                {
                    iShieldCancelWindowToApply = iShieldCancelWindow;
                }

                byAnimationId = 0;

                // bMoveUp is set only on the frame of the press. It then stays true until the
                // release check after the four blocks clears it.
                xPlayer.xEntity.xInput.bMoveUp = true;

                xBully.xInput.byLastDirectionPressed = Animation.DIRECTION_UP;
                // A spell that is being charged follows the new direction right away.
                if (xBully.xCurrentSpellCharge != null)
                {
                    xBully.xCurrentSpellCharge.ChangeDirection(Animation.DIRECTION_UP);
                }

                if (xPlayer == xLocalPlayer)
                {
                    // Animations 16 to 19 are the per-direction animations that the block code
                    // starts as 16 plus the direction. Example: facing right with the shield up
                    // for 10 ticks, an Up press turns the shield only if Up has leniency, because
                    // 10 is below 20 but not below 3.
                    if (xBully.byAnimationDirection != Animation.DIRECTION_UP && Utility.IsWithinRange(xBully.xRenderComponent.iActiveAnimation,
                        16, 19) && xBully.xRenderComponent.fPassedTicks < iShieldCancelWindowToApply)
                    {
                        _Input_ShieldDirChange(Animation.DIRECTION_UP, xBully);
                    }
                }
            }

            if (xInput.Right.bPressed)
            {
                if (xBully.DirectionHasShieldLeniency(Animation.DIRECTION_RIGHT))
                {
                    iShieldCancelWindowToApply = iMaxNormalShieldCancelWindow;
                }
                else
                {
                    iShieldCancelWindowToApply = iShieldCancelWindow;
                }

                byAnimationId = 1;

                xPlayer.xEntity.xInput.bMoveRight = true;

                xBully.xInput.byLastDirectionPressed = 1;
                if (xBully.xCurrentSpellCharge != null)
                {
                    xBully.xCurrentSpellCharge.ChangeDirection(Animation.DIRECTION_RIGHT);
                }

                if (xPlayer == xLocalPlayer)
                {
                    if (xBully.byAnimationDirection != Animation.DIRECTION_RIGHT && Utility.IsWithinRange(xBully.xRenderComponent.iActiveAnimation,
                        16, 19) && xBully.xRenderComponent.fPassedTicks < iShieldCancelWindowToApply)
                    {
                        _Input_ShieldDirChange(Animation.DIRECTION_RIGHT, xBully);
                    }
                }
            }

            if (xInput.Down.bPressed)
            {
                if (xBully.DirectionHasShieldLeniency(Animation.DIRECTION_DOWN))
                {
                    iShieldCancelWindowToApply = iMaxNormalShieldCancelWindow;
                }
                else
                {
                    iShieldCancelWindowToApply = iShieldCancelWindow;
                }

                byAnimationId = 2;
                xPlayer.xEntity.xInput.bMoveDown = true;

                xBully.xInput.byLastDirectionPressed = Animation.DIRECTION_DOWN;
                if (xBully.xCurrentSpellCharge != null)
                {
                    xBully.xCurrentSpellCharge.ChangeDirection(Animation.DIRECTION_DOWN);
                }

                if (xPlayer == xLocalPlayer)
                {
                    if (xBully.byAnimationDirection != Animation.DIRECTION_DOWN && Utility.IsWithinRange(xBully.xRenderComponent.iActiveAnimation,
                        16, 19) && xBully.xRenderComponent.fPassedTicks < iShieldCancelWindowToApply)
                    {
                        _Input_ShieldDirChange(Animation.DIRECTION_DOWN, xBully);
                    }
                }
            }

            if (xInput.Left.bPressed)
            {
                if (xBully.DirectionHasShieldLeniency(Animation.DIRECTION_LEFT))
                {
                    iShieldCancelWindowToApply = iMaxNormalShieldCancelWindow;
                }
                else
                {
                    iShieldCancelWindowToApply = iShieldCancelWindow;
                }

                byAnimationId = 3;
                xPlayer.xEntity.xInput.bMoveLeft = true;

                xBully.xInput.byLastDirectionPressed = Animation.DIRECTION_LEFT;
                if (xBully.xCurrentSpellCharge != null)
                {
                    xBully.xCurrentSpellCharge.ChangeDirection(Animation.DIRECTION_LEFT);
                }

                if (xPlayer == xLocalPlayer)
                {
                    if (xBully.byAnimationDirection != Animation.DIRECTION_LEFT && Utility.IsWithinRange(xBully.xRenderComponent.iActiveAnimation,
                        16, 19) && xBully.xRenderComponent.fPassedTicks < iShieldCancelWindowToApply)
                    {
                        _Input_ShieldDirChange(Animation.DIRECTION_LEFT, xBully);
                    }
                }
            }

            // On gamepad, the direction tracked by the input helper replaces the one set above,
            // unless it is 4, which is treated here as no direction.
            if (xInput.enControlMode == LocalInputHelper.ControlMode.Gamepad360)
            {
                if (xInput.byLastDirectionPressedGamepad != 4)
                {
                    xBully.xInput.byLastDirectionPressed = xInput.byLastDirectionPressedGamepad;
                }
            }

            // The movement flags are cleared as soon as the matching input is no longer held. A
            // direction consumed by a radial menu above was cleared there, so it ends up false
            // here as well.
            if (!xInput.Right.bDown)
                xPlayer.xEntity.xInput.bMoveRight = false;
            if (!xInput.Up.bDown)
                xPlayer.xEntity.xInput.bMoveUp = false;
            if (!xInput.Left.bDown)
                xPlayer.xEntity.xInput.bMoveLeft = false;
            if (!xInput.Down.bDown)
                xPlayer.xEntity.xInput.bMoveDown = false;


            //saving this variable for memory purposes
            //used in flashstepping L2 / shield lockout
            //this check is done to keep shield locked out
            //across the beginning of an l2 slide
            if (xInput.L2.bDown || xInput.R2.bDown)
            {
                if (!xInput.Shield.bDown)
                {
                    xBully.xInput.bL2BeforeShield = true;
                }
            }
            else
            {
                xBully.xInput.bL2BeforeShield = false;
            }

            // A shield press lowers a readied bow. The block condition below also refuses to raise
            // the shield while bBowReady is true, so this only takes effect from the next frame.
            if (xInput.Shield.bPressed)
            {
                if (xBully.bBowReady)
                {
                    xBully.bBowReady = false;
                }
            }


            //equip relic hulk
            bool bQuickLevelMenuPossible = xPlayer.xGUIStuff.bCanQuickLevel;
            if (xLocalPlayer.xGUIStuff.lenNewEquips.Count > 0)
            {
                // The head of lenNewEquips is the item the notice is offering. Accessories and
                // other gear take different R1 rules because accessories can go into either of two
                // slots.
                if (ItemCodex.GetItemDescription(xLocalPlayer.xGUIStuff.lenNewEquips[0]).lenCategory.Contains(ItemCodex.ItemCategories.Accessory))
                {
                    //most of the time, accessories are equipped with R1
                    if (xLocalPlayer.xGUIStuff.iNewEquipmentCounter < 360 && 
                        xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNotice == 0)
                    {
                        //HOWEVER: if R1 has been held down for some time,
                        //the accessory goes into the second slot right away
                        if (xInput_Game.R1.iFramesDown > 30)
                        {
                            _Item_Equipped(xLocalPlayer.xGUIStuff.lenNewEquips[0], Equipment.EquipSlot.XBox6, xLocalPlayer, true);

                            // Setting the counter to 315 and the notice flag to 1 starts the
                            // "equipped" phase of the notice, so the first branch will not equip
                            // again while it runs.
                            xLocalPlayer.xGUIStuff.iNewEquipmentCounter = 315;
                            xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNotice = 1;
                            xSoundSystem.PlayInterfaceCue("EquipGear");
                            xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNoticeWhichSlot = 1;
                        }
                        //but if R1 isn't held, accessories are equipped
                        //when R1 is released
                        else if (!xShopMenu.bInMenu && xInput_Game.R1.bReleased)
                        {
                            _Item_Equipped(xLocalPlayer.xGUIStuff.lenNewEquips[0], Equipment.EquipSlot.XBox5, xLocalPlayer, true);

                            xLocalPlayer.xGUIStuff.iNewEquipmentCounter = 315;
                            xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNotice = 1;
                            xSoundSystem.PlayInterfaceCue("EquipGear");
                            xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNoticeWhichSlot = 0;
                        }
                    }
                    else if (xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNotice != 0)
                    {
                        //Someone is bored and pressing R1 to make the equipping faster :p
                        //so fast forward things
                        if (xInput_Game.R1.bPressed && xLocalPlayer.xGUIStuff.iNewEquipmentCounter < 356)
                        {
                            xLocalPlayer.xGUIStuff.iNewEquipmentCounter = 356;
                        }
                    }
                }        
                else
                {
                    //Normal gear is equipped with R1 as well
                    if (xLocalPlayer.xGUIStuff.iNewEquipmentCounter < 360 && xInput_Game.R1.bPressed)
                    {
                        if (xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNotice == 0)
                        {
                            if (xLocalPlayer.xInventory.GetAmount(xLocalPlayer.xGUIStuff.lenNewEquips[0]) > 0)
                            {
                                _Item_Equipped(xLocalPlayer.xGUIStuff.lenNewEquips[0], xLocalPlayer, true);

                                xLocalPlayer.xGUIStuff.iNewEquipmentCounter = 315;
                                xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNotice = 1;
                                xLocalPlayer.xGUIStuff.iNewEquipmentEquippedNoticeWhichSlot = 0;
                                xSoundSystem.PlayInterfaceCue("EquipGear");
                            }
                        }
                        else if (xLocalPlayer.xGUIStuff.iNewEquipmentCounter < 356)
                        {
                            //Same as above, fast forward equipping
                            xLocalPlayer.xGUIStuff.iNewEquipmentCounter = 356;
                        }
                    }
                }
            }
            else
            {
                //equip quick level selection hulk
                if (bQuickLevelMenuPossible && (xInput_Game.R1.bDown && xInput_Game.R1.iFramesDown > 30))
                {
                    //turn important things off
                    xInput_Game.R1.bDown = false;
                    xInput_Game.R1.iFramesDown = 0;

                    // The quick-level screen is an empty shop opened with the quick-level shop
                    // type, and the lines after it reset its selection and scroll positions.
                    xShopMenu.OpenShop(new List<ItemDescription>(), new List<Crafting.CraftSystem.DisplayRecipe>(), false, NPCCodex.NPCTypes.Halloween_Bishop, "Nurse", "Neutral", "", "Carpenter_ClientCheer", "shoptitle_perks", false);

                    // The stored quick-level data is cleared and bCanQuickLevel is turned off, so
                    // the hold check above cannot fire again until something sets it back.
                    CAS.LocalRogueLikeData.PurgeQuickLevel();
                    xLocalPlayer.xGUIStuff.iQuickLevelGo = 0;
                    xLocalPlayer.xGUIStuff.iLevelUpReminder = -1;
                    xLocalPlayer.xGUIStuff.bCanQuickLevel = false;
                    xShopMenu.iQuickLevelSelection = 0;
                    xShopMenu.iQuickLevelScroll_Skills = 0;
                    xShopMenu.iQuickLevelScroll_Talents = 0;
                    xShopMenu.bPauseIfPossible = true;
                    xShopMenu.bInMenu = true;
                    xShopMenu.bInContentWindow = true;
                    xShopMenu.enCurrentMenu = ShopMenu.ShopType.QuickLevel;

                    // Returning here skips the rest of this frame's input handling, including the
                    // extra replay recording at the end.
                    return;
                }

                //edit quests
                if (!xShopMenu.bInMenu && xPlayer == xLocalPlayer)
                {
                    // Without quick level, the R1 press cycles; with quick level available, only
                    // the release does.
                    if ((!bQuickLevelMenuPossible && xInput_Game.R1.bPressed) || (bQuickLevelMenuPossible && xInput_Game.R1.bReleased))
                    {
                        if (!xPlayer.xGUIStuff.bInsideHouse)
                        {
                            if (xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count > 0)
                            {
                                // While a quest-update popup is counting down, R1 dismisses it and
                                // clears each objective's previous short description instead of
                                // changing the tracked quest.
                                if (xHUD.iQuestUpdateCounter > 0)
                                {
                                    xHUD.iQuestUpdateCounter = 0;
                                    xHUD.iQuestUpdateTextCounter = 0;
                                    foreach (Quests.QuestObjective X in xHUD.xUpdatedQuest.lxObjectives)
                                    {
                                        X.sPreviousShortDescription = "";
                                    }
                                }
                                else
                                {
                                    int I = -1;
                                    if (xHUD.xTrackedQuest != null)
                                    {
                                        I = xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.IndexOf(xHUD.xTrackedQuest);
                                    }
                                    // Cycling moves backwards through the list. Example with three
                                    // quests: index 2 goes to 1, then 0, then no quest (with the
                                    // recipe tracked if one is set), then the recipe is untracked,
                                    // then index -1 wraps to the last quest, index 2.
                                    if (xHUD.bRecipeTracked)
                                    {
                                        xHUD.bRecipeTracked = false;
                                    }
                                    else if (I == 0)
                                    {
                                        if (xHUD.xTrackedRecipe != null || xHUD.bRecipeTracked)
                                        {
                                            xHUD.bRecipeTracked = true;
                                        }
                                        xHUD.xTrackedQuest = null;
                                    }
                                    else if (I > 0)
                                    {
                                        xHUD.xTrackedQuest = xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[I - 1];
                                    }
                                    else
                                    {
                                        xHUD.xTrackedQuest = xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests[xLocalPlayer.xJournalInfo.xQuestLog.lxActiveQuests.Count - 1];
                                    }

                                    // When a quest ends up tracked, its timer and each objective's
                                    // iJustUpdated are set to 1000, so its objectives are drawn as
                                    // freshly updated.
                                    if (xHUD.xTrackedQuest != null)
                                    {
                                        xHUD.xTrackedQuest.iQuestUpdateTimer = 1000;
                                        foreach (Quests.QuestObjective X in xHUD.xTrackedQuest.lxObjectives)
                                        {
                                            X.iJustUpdated = 1000;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A dead player gets only the inputs in this branch, and only while the entity's
            // animation can be cancelled by an attack.
            if (xPlayer.xViewStats.bIsDead)
            {
                if (xBully.bAttackCancelable)
                {
                    // An Action press that an interaction claims also clears the shield input and
                    // ends the frame's handling, so the shield is not read later.
                    if (xInput.Action.bPressed && _Interaction_CheckActionOverrides(xPlayer))
                    {
                        xInput.Shield.bDown = false;
                        xInput.Shield.bPressed = false;
                        return;
                    }

                    // Attack, first spell, second spell and shield are checked in that order, so
                    // at most one of these animation and _Input_SendInput pairs runs in a frame.
                    if (xInput.Attack.bPressed)
                    {
                        xBully.xRenderComponent.SwitchAnimation(1900, Animation.CancelOptions.IgnoreIfPlaying);
                        _Input_SendInput(100);
                    }
                    else if (xInput.Spell01.bPressed)
                    {
                        xBully.xRenderComponent.SwitchAnimation(1902, Animation.CancelOptions.IgnoreIfPlaying);
                        _Input_SendInput(102);
                    }
                    else if (xInput.Spell02.bPressed)
                    {
                        xBully.xRenderComponent.SwitchAnimation(1903, Animation.CancelOptions.IgnoreIfPlaying);
                        _Input_SendInput(103);
                    }
                    else if (xInput.Shield.bPressed)
                    {
                        xBully.xRenderComponent.SwitchAnimation(1901, Animation.CancelOptions.IgnoreIfPlaying);
                        _Input_SendInput(101);
                    }
                }
            }
            else if (xPlayer.xEntity.IsChicken)
            {
                // A chicken player has only one action here. An attack press turns the entity back
                // when it can be cancelled and no "myscubeC" entry is in its arbitrary cooldowns.
                if (xInput.Attack.bPressed && xBully.bAttackCancelable && !xPlayer.xEntity.dsiArbitraryCooldowns.ContainsKey("myscubeC"))
                {
                    xPlayer.xEntity.ReturnFromChicken();
                }
            }
            //spelly stuff
            else
            {
                if (bUseDebugInRelease)
                {
                    _IngameInput_DebugKeys(xInput);
                }

                // This runs before any spell code. If Action shares a binding with either of the
                // first two spells and an interaction claims the press, the method returns so the
                // press is not also spent as a spell.
                if( xLocalPlayer == xPlayer && xInput.Action.bPressed )
                {
                    //spells block actions, resulting in attack being wasted, resulting in a lot of confusion
                    if (xInput.CheckConflict(xInput.Spell01, xInput.Action) || xInput.CheckConflict(xInput.Spell02, xInput.Action))
                    {
                        if (_Interaction_CheckActionOverrides(xPlayer))
                        {
                            return;
                        }
                    }
                }

                // Keyboard input reads quick slots 1 to 10 from ten separate spell keys. The
                // gamepad branch further down instead maps four face buttons onto slots 3 to 10
                // through L2 and R2.
                if (xInput.enControlMode == LocalInputHelper.ControlMode.Keyboard)
                {
                    // A buffered attack is replayed when its animation allows it. The second
                    // argument is true when the call comes only from the buffer and not from a
                    // fresh press.
                    if (xInput.Attack.bPressed || xBully.AttackIsBuffered)
                    {
                        _Input_AttackButtonPressed(xPlayer, !xInput.Attack.bPressed);
                    }

                    // Quick slots are only triggered from the shared game input and always use the
                    // local player's equipment.
                    if (xInput == xInput_Game)
                    {
                        Equipment.QuickSlot xPressedSlot = null;

                        // Only one slot is activated per frame, and the else-if chain gives the
                        // lower-numbered key priority when several are pressed together.
                        if (xInput.Spell01.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot1; }
                        else if (xInput.Spell02.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot2; }
                        else if (xInput.Spell03.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot3; }
                        else if (xInput.Spell04.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot4; }
                        else if (xInput.Spell05.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot5; }
                        else if (xInput.Spell06.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot6; }
                        else if (xInput.Spell07.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot7; }
                        else if (xInput.Spell08.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot8; }
                        else if (xInput.Spell09.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot9; }
                        else if (xInput.Spell10.bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot10; }

                        if (xPressedSlot != null)
                        {
                            if (xPressedSlot.enType != Equipment.QuickSlot.Type.Null)
                            {
                                // iFlashCycle is started only for item slots, and only when
                                // activation reports success.
                                if (_Input_ActivateQuickSlot(xPlayer, xPressedSlot))
                                {
                                    //only use up potions, not spells or something
                                    if (xPressedSlot.enType == Equipment.QuickSlot.Type.Item)
                                    {
                                        xPressedSlot.iFlashCycle = 1;
                                    }
                                }
                            }
                        }

                        xPressedSlot = null;

                        // Releases are checked separately from presses, so a slot pressed on an
                        // earlier frame is released here. Spell and item slots go to different
                        // release handlers.
                        if (xInput.Spell01.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot1; }
                        else if (xInput.Spell02.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot2; }
                        else if (xInput.Spell03.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot3; }
                        else if (xInput.Spell04.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot4; }
                        else if (xInput.Spell05.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot5; }
                        else if (xInput.Spell06.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot6; }
                        else if (xInput.Spell07.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot7; }
                        else if (xInput.Spell08.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot8; }
                        else if (xInput.Spell09.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot9; }
                        else if (xInput.Spell10.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot10; }

                        if (xPressedSlot != null)
                        {
                            if (xPressedSlot.enType != Equipment.QuickSlot.Type.Null)
                            {
                                if (xPressedSlot.enType == Equipment.QuickSlot.Type.Spell)
                                {
                                    __Input_ReleaseSpellslot(xPlayer, xPressedSlot as Equipment.SpellSlot);
                                }
                                else if (xPressedSlot.enType == Equipment.QuickSlot.Type.Item)
                                {
                                    __Input_ReleaseItemslot(xPlayer, xPressedSlot as Equipment.ItemSlot);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // On gamepad, xGamepadSpellSet records which trigger, if any, was held when a
                    // slot was activated. The release is matched against that set, so letting go
                    // of L2 before the face button still releases the slot from the L2 group.
                    Equipment.QuickSlot xPressedSlot = null;
                    if (xInput.xGamepadSpellSet == null)
                    {
                        // These are separate ifs, not an else-if chain, so when several buttons
                        // are released in the same frame the last one checked wins. For the L2
                        // group, releasing X and B together releases slot 6.
                        if (xInput.Spell01.bReleased)
                        {
                            xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot1;
                        }
                        if (xInput.Spell02.bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot2; }
                    }
                    else if(xInput.xGamepadSpellSet == xInput.L2)
                    {
                        if ( xInput.GetButtonOnThisGamepadSlot( Buttons.X ).bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot3; }
                        if ( xInput.GetButtonOnThisGamepadSlot( Buttons.A ).bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot4; }
                        if ( xInput.GetButtonOnThisGamepadSlot( Buttons.Y ).bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot5; }
                        if ( xInput.GetButtonOnThisGamepadSlot( Buttons.B ).bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot6; }
                    }
                    else if(xInput.xGamepadSpellSet == xInput.R2)
                    {
                        if (xInput.GetButtonOnThisGamepadSlot(Buttons.X).bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot7; }
                        if (xInput.GetButtonOnThisGamepadSlot(Buttons.A).bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot8; }
                        if (xInput.GetButtonOnThisGamepadSlot(Buttons.Y).bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot9; }
                        if (xInput.GetButtonOnThisGamepadSlot(Buttons.B).bReleased) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot10; }
                    }

                    if (xPressedSlot != null)
                    {
                        if (xPressedSlot.enType != Equipment.QuickSlot.Type.Null)
                        {
                            if (xPressedSlot.enType == Equipment.QuickSlot.Type.Spell)
                            {
                                __Input_ReleaseSpellslot(xPlayer, xPressedSlot as Equipment.SpellSlot);
                            }
                            else if (xPressedSlot.enType == Equipment.QuickSlot.Type.Item)
                            {
                                __Input_ReleaseItemslot(xPlayer, xPressedSlot as Equipment.ItemSlot);
                            }
                        }
                    }

                    // With no trigger held, the face buttons attack or use quick slots 1 and 2.
                    // Using a slot resets xGamepadSpellSet to null so its release is matched as an
                    // unshifted button.
                    if (!xInput.L2.bDown && !xInput.R2.bDown)
                    {
                        if (xInput.Attack.bPressed || xBully.AttackIsBuffered)
                        {
                            _Input_AttackButtonPressed(xPlayer, !xInput.Attack.bPressed);
                        }

                        if (xInput.Spell01.bPressed == true && xBully.Owner.xEquipment.xQuickSlot1.enType != Equipment.QuickSlot.Type.Null)
                        {
                            xInput.xGamepadSpellSet = null;
                            if (_Input_ActivateQuickSlot(xPlayer, xBully.Owner.xEquipment.xQuickSlot1))
                            {
                                if (xBully.Owner.xEquipment.xQuickSlot1.enType == Equipment.QuickSlot.Type.Item)
                                {
                                    xBully.Owner.xEquipment.xQuickSlot1.iFlashCycle = 1;
                                }
                            }
                        }
                        else if (xInput.Spell02.bPressed == true && xBully.Owner.xEquipment.xQuickSlot2.enType != Equipment.QuickSlot.Type.Null)
                        {
                            xInput.xGamepadSpellSet = null;
                            if (_Input_ActivateQuickSlot(xPlayer, xBully.Owner.xEquipment.xQuickSlot2))
                            {
                                if (xBully.Owner.xEquipment.xQuickSlot2.enType == Equipment.QuickSlot.Type.Item)
                                {
                                    xBully.Owner.xEquipment.xQuickSlot2.iFlashCycle = 1;
                                }
                            }
                        }
                    }
                    else if (xInput.L2.bDown)
                    {
                        if (xInput == xInput_Game)
                        {
                            xPressedSlot = null;

                            if( xInput.GetButtonOnThisGamepadSlot( Buttons.X ).bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot3; }
                            else if( xInput.GetButtonOnThisGamepadSlot( Buttons.A ).bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot4; }
                            else if( xInput.GetButtonOnThisGamepadSlot( Buttons.Y ).bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot5; }
                            else if( xInput.GetButtonOnThisGamepadSlot( Buttons.B ).bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot6; }

                            if (xPressedSlot != null)
                            {
                                if (xPressedSlot.enType != Equipment.QuickSlot.Type.Null)
                                {
                                    // The trigger group is remembered only when the slot really
                                    // activated, so a failed press does not change how the next
                                    // release is routed.
                                    if (_Input_ActivateQuickSlot(xPlayer, xPressedSlot))
                                    {
                                        xInput.xGamepadSpellSet = xInput.L2;
                                        
                                        //only use up potions, not spells or something
                                        if (xPressedSlot.enType == Equipment.QuickSlot.Type.Item)
                                        {
                                            xPressedSlot.iFlashCycle = 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (xInput.R2.bDown )
                    {
                        if (xInput == xInput_Game)
                        {
                            xPressedSlot = null;

                            if( xInput.GetButtonOnThisGamepadSlot( Buttons.X ).bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot7; }
                            else if( xInput.GetButtonOnThisGamepadSlot( Buttons.A ).bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot8; }
                            else if( xInput.GetButtonOnThisGamepadSlot( Buttons.Y ).bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot9; }
                            else if( xInput.GetButtonOnThisGamepadSlot( Buttons.B ).bPressed) { xPressedSlot = xLocalPlayer.xEquipment.xQuickSlot10; }

                            if (xPressedSlot != null)
                            {
                                if (xPressedSlot.enType != Equipment.QuickSlot.Type.Null)
                                {
                                    if (_Input_ActivateQuickSlot(xPlayer, xPressedSlot))
                                    {
                                        xInput.xGamepadSpellSet = xInput.R2;

                                        //only use up potions, not spells or something
                                        if (xPressedSlot.enType == Equipment.QuickSlot.Type.Item)
                                        {
                                            xPressedSlot.iFlashCycle = 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //absolutely terrible code
                if (xBully == xLocalPlayer.xEntity)
                {
                    // During replay playback, spell and item events saved by the recording are
                    // applied to the local player. The list is drained in order, and each entry is
                    // removed after it is used.
                    if (xInput_Game.xPlayingReplay != null)
                    {
                        while (xInput_Game.xPlayingReplay.lxSavedSpellItemHandles.Count > 0)
                        {
                            Replay.InputChange Z = xInput_Game.xPlayingReplay.lxSavedSpellItemHandles[0];

                            // Bits 2 to 5 of byInputB mark spell activate, spell release, item
                            // activate and item release. Each set bit reads its type from
                            // Z.Reader, a UInt16 for spells and an Int32 for items, so the bits
                            // must be checked in this fixed order to read the values in sequence.
                            if (Utility.GetBitFromByte(Z.byInputB, 2))
                            {
                                __Input_ActivateSpellslot(xLocalPlayer, new Equipment.SpellSlot((SpellCodex.SpellTypes)Z.Reader.ReadUInt16()));
                            }
                            if (Utility.GetBitFromByte(Z.byInputB, 3))
                            {
                                __Input_ReleaseSpellslot(xLocalPlayer, new Equipment.SpellSlot((SpellCodex.SpellTypes)Z.Reader.ReadUInt16()));
                            }
                            if (Utility.GetBitFromByte(Z.byInputB, 4))
                            {
                                __Input_ActivateItemslot(xLocalPlayer, new Equipment.ItemSlot((ItemCodex.ItemTypes)Z.Reader.ReadInt32()));
                            }
                            if (Utility.GetBitFromByte(Z.byInputB, 5))
                            {
                                __Input_ReleaseItemslot(xLocalPlayer, new Equipment.ItemSlot((ItemCodex.ItemTypes)Z.Reader.ReadInt32()));
                            }

                            xInput_Game.xPlayingReplay.lxSavedSpellItemHandles.RemoveAt(0);
                        }
                    }
                }

                // When Shield and Action share a binding, an Action press outside the trigger
                // groups that an interaction claims counts as the action. The shield press and
                // hold are cleared, iMenuExitLock is set to 30, and the frame's handling ends.
                if( !xPlayer.xViewStats.bIsDead && xLocalPlayer == xPlayer && 
                    xInput_Game.CheckConflict( xInput_Game.Shield, xInput_Game.Action ) &&
                    xInput.Action.bPressed && !xInput.L2.bDown && !xInput.R2.bDown && 
                    _Interaction_CheckActionOverrides(xPlayer ) &&
                    !xPlayer.xViewStats.bIsDead )
                {
                    //shield conflicts with action, just doing an action now, thanks!
                    xInput.Shield.bDown = false;
                    xInput.Shield.bPressed = false;
                    xInput.Shield.iMenuExitLock = 30;
                    return;
                }

                //Having a shield makes you able to do expected things
                if (xPlayer.xEquipment.xShield != null && !xPlayer.xViewStats.bIsDead && xPlayer.xEntity.xBaseStats.CanUseShield)
                {
                    //standing up, possibly Start block
                    if (xInput.Shield.bDown && !xPlayer.xEntity.xBaseStats.bShieldBreak && !xBully.xInput.bL2BeforeShield && !xBully.bBowReady
                        && (xBully.xCurrentSpellCharge == null || xInput.Shield.bPressed == true))
                    {
                        //record preset time player blocked
                        if (xBully.Owner == CAS.LocalPlayer)
                        {
                            // The in-game frame of the last block attempt is stored for the local
                            // player before the checks that may refuse the block.
                            xGameSessionData.iShieldedLastTime = xStateMaster.iInGameFrameUpdates;
                        }



                        // The Shiidu equipment effect and the Shiidu shield style both stop
                        // blocking entirely. For the local entity they show a refusal chat bubble
                        // instead, at most once every 150 cooldown ticks.
                        if (xBully.Owner.xEquipment.lenActiveEquipmentEffects.Contains(EquipmentInfo.SpecialEffect.Shiidu))
                        {
                            //Shiidu vendetta catchphrase tutorial
                            if (xBully.iTriedToUseShiiduCooldown == 0 && xBully == xLocalPlayer.xEntity)
                            {
                                ChatbubbleRendercomponent.ChatTileSet xTileset;
                                xTileset = ChatbubbleRendercomponent.ChatTileSet.Shiidu;

                                // Next(3) + 1 picks one of three refusal lines numbered 1 to 3.
                                Watchers.ArbitraryChatBubble xBubble = new Watchers.ArbitraryChatBubble(Vector2.Zero, "TaiMing_Shiidu_Refusal0" + (CAS.RandomInVisual.Next(3) + 1), true, 120, -1, false, false, xTileset, "DialogueSnippets");
                                xBubble.xAttachToThis = xBully.xTransform;
                                Program.game._EntityMaster_AddWatcher(xBubble, true);

                                xBully.iTriedToUseShiiduCooldown = 150;
                            }
                        }
                        else if (xBully.Owner.xEquipment.xShieldStyle != null && xBully.Owner.xEquipment.xShieldStyle.enItemType == ItemCodex.ItemTypes._Shield_Shiidu)
                        {
                            //Shiidu vendetta catchphrase tutorial
                            if (xBully.iTriedToUseShiiduCooldown == 0 && xBully == xLocalPlayer.xEntity)
                            {
                                ChatbubbleRendercomponent.ChatTileSet xTileset;
                                xTileset = ChatbubbleRendercomponent.ChatTileSet.Shiidu;

                                Watchers.ArbitraryChatBubble xBubble = new Watchers.ArbitraryChatBubble(Vector2.Zero, "TaiMing_Shiidu_RefusalStyle01", true, 120, -1, false, false, xTileset, "DialogueSnippets");
                                xBubble.xAttachToThis = xBully.xTransform;
                                Program.game._EntityMaster_AddWatcher(xBubble, true);

                                xBully.iTriedToUseShiiduCooldown = 150;
                            }
                        }
                        else
                        {
                            //if you're not in one of those animations that you can do a shield cancel move out of...
                            if (!xBully.bMoveCancelable)
                            {
                                //perfect stance
                                bool bFlashCancelableHuh = 
                                    xBully.bFlashCancelable || 
                                    xBully.xBaseStats.bPerfectStance;

                                //shield cancelling behind your sprite causes
                                //the problem where the shield is just barely blocking
                                //the player until they move in another direction.
                                //therefore, let them shield cancel only if they're
                                //not shield cancelling behind their sprite
                                if (!bFlashCancelableHuh)
                                {
                                    // Without flash-cancel or perfect stance, the shield may still
                                    // cancel an animation in the range 24 to 27. This works only
                                    // when the last pressed direction is still held and differs
                                    // from the facing, so the block is raised toward the new
                                    // direction.
                                    bFlashCancelableHuh =
                                        xBully.xInput.byLastDirectionPressed != xBully.byAnimationDirection
                                        && _Input_IsDirectionStillPressed(xBully.xInput.byLastDirectionPressed, xInput_Game)
                                        
                                        //we want to allow shield direction canceling during lunges and the
                                        //initial stab animation
                                        && Utility.IsWithinRange(xBully.xRenderComponent.iActiveAnimation, 24, 27);

                                    if (xInput.Shield.bPressed)
                                    {
                                        // A client sends that direction to the host on the pressed
                                        // frame, so the host turns the entity the same way. The
                                        // same message is sent for the direction change in the
                                        // move-cancelable branch.
                                        if (bFlashCancelableHuh && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                                        {
                                            OutMessage writer = _Network_CreateMessage();
                                            writer.Write((byte)252);
                                            writer.Write((byte)5);
                                            writer.Write(xBully.xInput.byLastDirectionPressed);
                                            _Network_SendMessage(writer, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                                        }
                                    }
                                }

                                //otherwise wait until you're in a neutral animation.
                                if (xInput.Shield.bPressed && bFlashCancelableHuh)
                                {
                                    //CLEAR TO DO THE MOVE!
                                    if (_Input_IsDirectionStillPressed(xBully.xInput.byLastDirectionPressed, xInput_Game))
                                    {
                                        xBully.byAnimationDirection = xBully.xInput.byLastDirectionPressed;
                                    }

                                    xBully.xRenderComponent.SwitchAnimation((ushort)(16 + xBully.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                                }
                            }
                            else
                            {
                                // Animations 16 to 43 are excluded, so the switch below does not
                                // restart an animation in that range. This includes the block
                                // animations 16 to 19 started here.
                                if (xBully.bMoveCancelable && !(xBully.xRenderComponent.GetCurrentAnimation().iID >= 16 &&  xBully.xRenderComponent.GetCurrentAnimation().iID <= 43))
                                {
                                    //keep old pressed direction
                                    if (byAnimationId != 4)
                                    {
                                        xBully.byAnimationDirection = byAnimationId;
                                    }
                                    else
                                    {
                                        // With no press this frame, the facing follows a
                                        // still-held last direction, and a client syncs the change
                                        // to the host.
                                        if (xBully.xInput.byLastDirectionPressed != xBully.byAnimationDirection &&
                                            _Input_IsDirectionStillPressed(xBully.xInput.byLastDirectionPressed, xInput_Game))
                                        {
                                            xBully.byAnimationDirection = xBully.xInput.byLastDirectionPressed;

                                            //sync direction
                                            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
                                            {
                                                OutMessage writer = _Network_CreateMessage();
                                                writer.Write((byte)252);
                                                writer.Write((byte)5);
                                                writer.Write(xBully.xInput.byLastDirectionPressed);
                                                _Network_SendMessage(writer, 7, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                                            }
                                        }
                                    }

                                    // With the "shieldslide" release debug flag set and the
                                    // current animation in 4 to 7, raising the shield pushes the
                                    // entity along its facing at twice its movement speed.
                                    if (CAS.IsDebugFlagSet_Release("shieldslide") && Utility.IsWithinRange(xBully.xRenderComponent.iActiveAnimation, 4, 7))
                                    {
                                        xBully.xTransform.v2SmoothPush = (Utility.AnimationDirectionToVector2(xBully.byAnimationDirection) * xBully.xBaseStats.fMovementSpeed) * 2f;
                                    }

                                    xBully.xRenderComponent.SwitchAnimation((ushort)(16 + xBully.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                                }
                            }
                        }
                    }
                    else
                    {
                        //player tried using shield when it is already broken
                        if (xInput.Shield.bDown && xPlayer.xEntity.xBaseStats.bShieldBreak && xBully.Owner == xLocalPlayer && Utility.IsWithinRange(xBully.xRenderComponent.iActiveAnimation, 0, 8) && xLocalPlayer.xGUIStuff.iNoShieldDelay >= 80)
                        {
                            xLocalPlayer.xGUIStuff.iNoShieldDelay = 0;

                            NoticeImage xN = _EffectMaster_AddEffect(new NoticeImage(xLocalPlayer.xEntity.xTransform.v2Pos, (Texture2D)RenderMaster.xLocalizedTextures.txNotice_NoShield, NoticeImage.ItemNoticeType.TreasureChest));
                            // The notice shares the player's transform, so it follows the player.
                            // It is drawn 24 pixels higher and 100 virtual-height units above the
                            // player's sprite.
                            xN.xRenderComponent.xTransform = xLocalPlayer.xEntity.xTransform;
                            xN.xRenderComponent.v2OffsetRenderPos.Y = -24;
                            xN.xRenderComponent.fVirtualHeight = xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight + 100;
                            xN.fMoveSpeed = -2;
                            xN.iFrameCount = 30;
                            // A failure while playing the cue is caught and ignored, so the notice
                            // still appears.
                            try
                            {
                                xSoundSystem.PlayInterfaceCue("NoMana");
                            }
                            catch { }
                        }

                        // If the shield cannot be used but bShieldUp is still set, a
                        // move-cancelable entity is switched to animation 24 plus its direction.
                        if (xBully.bMoveCancelable)
                        {
                            if (xBully.bShieldUp)
                            {
                                xBully.xRenderComponent.SwitchAnimation((ushort)(24 + xBully.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            }
                        }
                    }
                }
            }

            // bDoAdditionalRecording is a one-shot request. It is cleared before the replay being
            // recorded, if any, is updated, so each request adds one recording update. Frames that
            // returned early above leave the request for a later frame.
            if (xInput_Game.bDoAdditionalRecording)
            {
                xInput_Game.bDoAdditionalRecording = false;
                if (xInput_Game.xRecordingReplay != null)
                {
                    xInput_Game.xRecordingReplay.UpdateRecording();
                }
            }
        }

        #endregion
    }
}

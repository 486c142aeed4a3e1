/*
 * Handles a player using an item, filling quick slots with items, and equipping spells to quick
 * slots, for both single-player and networked play. _Item_Use first runs item-specific local
 * effects such as switching menus, firing trigger events or adding watchers. It then splits on
 * network role: a server or local game applies the effect itself, while a client applies what it
 * can and reports the use to the server through _Item_SendUse. Paths that reach the end remove one
 * of the item unless its category keeps it on use. _Spell_Equipped also mirrors the local player's
 * spell slot change over the network, which _Item_QuickItemEquip does not do.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;





namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Applies one use of enItem for the player in xView. The first if/else chain picks at most
        /// one branch and may clear bSend. The later block reads bSend only on a client, where it
        /// decides whether _Item_SendUse reports the use to the server. On a server or local game,
        /// any item not matched in the second chain returns early without being removed from the
        /// inventory, even if the first chain already acted on it.
        /// </summary>
        public void _Item_Use(ItemCodex.ItemTypes enItem, PlayerView xView, bool bSend)
        {
            //Prevent Dead Players From Using Items
            if (xView.xViewStats.bIsDead) { return; }
            // The description supplies enType and lenCategory, which choose most branches below; a
            // few branches test enItem directly instead.
            ItemDescription xItem = ItemCodex.GetItemDescription(enItem);

            // The card album only switches an open in-game menu to the card album page of the
            // journal. With the menu closed, nothing visible happens.
            if (xItem.enType == ItemCodex.ItemTypes._Usable_CardAlbum)
            {
                if (xInGameMenu.bInGameMenu)
                {
                    xSoundSystem.PlayInterfaceCue("Menu_Changed");
                    // The inventory view's popup, recipe library flag and menu level are reset
                    // before the journal is selected, so the inventory is left at its top level.
                    xInGameMenu.xInventoryView.xPopup.iPopupVariant = -1;
                    xInGameMenu.xInventoryView.bInRecipeLibrary = false;
                    xInGameMenu.xInventoryView.enMenuLevel = InGameMenu.InventoryView.MenuLevel.Top;
                    xInGameMenu.enCurrentView = InGameMenu.BaseView.Journal;
                    xInGameMenu.xJournalView.enSelectedCategory = InGameMenu.JournalView.Categories.CardAlbum;
                    xInGameMenu.xJournalView.enMenuLevel = InGameMenu.JournalView.MenuLevel.Content;
                    xInGameMenu.xJournalView.iInContentPosition = 0;
                    xInGameMenu.xTopView.enSelectedMainView = InGameMenu.BaseView.Journal;
                }

                // Clearing bSend keeps a client from reporting this use to the server; the flag is
                // read only on the client path.
                bSend = false;
            }
            else if (xItem.enType == ItemCodex.ItemTypes._KeyItem_PennWryteFinale_Duty)
            {
                // Each of the three finale key items closes the menu, sets a menu exit lock of 10
                // on the Action, Attack and Shield inputs, then fires its own read-book flag
                // event. They differ only in the flag passed, and every menu exit in this method
                // uses the same lock of 10, so change them together.
                xInGameMenu.Exit();
                xInput_Game.Action.iMenuExitLock = 10;
                xInput_Game.Attack.iMenuExitLock = 10;
                xInput_Game.Shield.iMenuExitLock = 10;

                _Trigger_HandleTriggerEvent(FlagCodex.FlagID._ReadBook_PennWryte_SummoningBook06b_Duty);

                bSend = false;
            }
            else if (xItem.enType == ItemCodex.ItemTypes._KeyItem_PennWryteFinale_Power)
            {
                xInGameMenu.Exit();
                xInput_Game.Action.iMenuExitLock = 10;
                xInput_Game.Attack.iMenuExitLock = 10;
                xInput_Game.Shield.iMenuExitLock = 10;

                _Trigger_HandleTriggerEvent(FlagCodex.FlagID._ReadBook_PennWryte_SummoningBook06c_Power);

                bSend = false;
            }
            else if (xItem.enType == ItemCodex.ItemTypes._KeyItem_PennWryteFinale_Love)
            {
                xInGameMenu.Exit();
                xInput_Game.Action.iMenuExitLock = 10;
                xInput_Game.Attack.iMenuExitLock = 10;
                xInput_Game.Shield.iMenuExitLock = 10;

                _Trigger_HandleTriggerEvent(FlagCodex.FlagID._ReadBook_PennWryte_SummoningBook06a_Love);

                bSend = false;
            }
            else if (xItem.enType == ItemCodex.ItemTypes._Usable_ButterflyPheromones)
            {
                xInGameMenu.Exit();
                xInput_Game.Action.iMenuExitLock = 10;
                xInput_Game.Attack.iMenuExitLock = 10;
                xInput_Game.Shield.iMenuExitLock = 10;

                // The added watcher takes over from here; this branch does no selection of its
                // own.
                _EntityMaster_AddWatcher(new Watchers.SelectButterflyMatriarchWatcher());

                bSend = false;
            }
            else if (enItem == ItemCodex.ItemTypes._Consumable_HealthPotion)
            {
                // A health potion at full health returns before any later step, so no animation
                // plays, nothing is sent and the potion stays in the inventory.
                if (xView.xEntity.xBaseStats.iHP == xView.xEntity.xBaseStats.iMaxHP)
                {
                    return;
                }

                // Animation 2319 starts only if it is not already playing. The heal itself is not
                // applied anywhere in this method.
                xView.xEntity.xRenderComponent.SwitchAnimation(2319, Animation.CancelOptions.IgnoreIfPlaying, 1f);
            }
            else if (xItem.enType == ItemCodex.ItemTypes._Usable_PhaseReSequencer)
            {
                // Only acts when xView is CAS.LocalPlayer, then reads and changes the shape on
                // xLocalPlayer.
                if (xView == CAS.LocalPlayer)
                {
                    // Cycles through shapes 0 to 3: a current shape of 2 becomes 3, and 3 becomes
                    // 4, which the check below wraps back to 0.
                    byte iNewShape = (byte)(xLocalPlayer.xEntity.byCurrentPhaseShiftShape + 1);
                    if (iNewShape >= 4)
                    {
                        iNewShape = 0;
                    }
                    _Player_ChangePhaseShiftShape(xLocalPlayer, iNewShape);
                }
            }
            //Show Potion Menu. Doesnt directly use the potion.
            else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Potion))
            {
                // Potions not matched above only toggle the potion menu, and only while the
                // entity's flash, attack or spell state is cancelable; otherwise the press is
                // ignored.
                if (xView.xEntity.bFlashCancelable || xView.xEntity.bAttackCancelable || xView.xEntity.bSpellCancelable)
                {
                    // An iPotionMenu of zero or below counts as closed, so this opens it with 1
                    // and plays the appear cue. A positive value is set to -1 to close it.
                    if (xView.xGUIStuff.iPotionMenu <= 0)
                    {
                        xView.xGUIStuff.iPotionMenu = 1; //Show
                        xSoundSystem.PlayInterfaceCue("BuffMenuAppear");
                    }
                    else
                    {
                        xView.xGUIStuff.iPotionMenu = -1; //Close
                    }
                }
            }
            else
            {
                // The camera returns in every case, so it is never consumed, sent or handled by
                // the role-based block below. A use while the cooldown is above zero does nothing
                // at all.
                if (xItem.enType == ItemCodex.ItemTypes._KeyItem_Camera)
                {
                    if (CAS.LocalPlayer.xEntity.iTakePhotoCooldown <= 0)
                    {
                        // The cooldown is read and stored on CAS.LocalPlayer, not on xView.
                        CAS.LocalPlayer.xEntity.iTakePhotoCooldown = 200;

                        _EntityMaster_AddWatcher(new Watchers.PhotoTakenWatcher());

                        xSoundSystem.PlayInterfaceCue("Plate_StepOff");
                    }
                    return;
                }
                else if (xItem.enType == ItemCodex.ItemTypes._KeyItem_BirdFeedSack)
                {
                    // The local player must be in a move-cancelable state to throw feed; other
                    // views skip this check.
                    if (xView == CAS.LocalPlayer && !xView.xEntity.bMoveCancelable)
                    {
                        return;
                    }

                    // Counts enemies that block feeding: anything that is not a Chicken and not
                    // yet defeated. A room holding only chickens therefore allows feeding.
                    int iEnemies = 0;
                    foreach (Enemy enemy in Program.game.xEntityMaster.lxActiveEnemies)
                    {
                        if (enemy.enType != EnemyCodex.EnemyTypes.Chicken && !enemy.bDefeated)
                        {
                            iEnemies++;
                        }
                    }

                    //Current Check for feeding.
                    if (CAS.RogueLikeSession.bInRun && iEnemies <= 0)
                    {
                        // Spots already picked during this use, so the birds of one feeding spread
                        // out instead of landing on the same point.
                        List<Vector2> lvFlightSpots = new List<Vector2>();
                        PlayerView xCurrView = xView;
                        foreach (DynamicEnvironment de in Program.game.xEntityMaster.dixDynamicEnvironment.Values)
                        {
                            // Only feed-in-run birds that have not flown away and are allowed to
                            // fly away are moved.
                            if (de is AmbientBird_FeedInRun
                                && (de as AmbientBird_FeedInRun).iFlownAway == 0
                                && !(de as AmbientBird_FeedInRun).bDontFlyAway)
                            {
                                // Target picking and moving birds happen only on the server or in
                                // a local game. A client still runs the chat attempt below.
                                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                                {
                                    // Retries a random target up to 100 times. Each try points in
                                    // a random direction from the player at a distance of 5 plus 0
                                    // to 9, so 5 to 14 units. A try is rejected when it lies
                                    // within 5 units of a spot already taken, or when
                                    // _CollisionMaster_CheckVsStatic with 5 returns false. After
                                    // 100 tries the last target is used even if it was rejected.
                                    int iTries = 0;
                                    bool bTooClose;
                                    Vector2 v2Target;
                                    do
                                    {
                                        bTooClose = false;
                                        v2Target = xCurrView.xEntity.xTransform.v2Pos + (Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (5 + CAS.RandomInVisual.Next(10)));
                                        foreach (Vector2 v2Spot in lvFlightSpots)
                                        {
                                            if (Vector2.Distance(v2Spot, v2Target) < 5)
                                            {
                                                bTooClose = true;
                                            }
                                        }
                                        iTries++;
                                    }
                                    while (iTries < 100 && (bTooClose || !Program.game._CollisionMaster_CheckVsStatic(v2Target, 5)));

                                    (de as AmbientBird_FeedInRun).FlyToNewSpot(v2Target);
                                    // Recording the chosen spot makes the next bird's search keep
                                    // its distance from it.
                                    lvFlightSpots.Add(v2Target);
                                }

                                string strAchievementName = "FebI";

                                // This chat attempt runs once per matching bird, not once per
                                // feeding. It passes the three bubble keys, a count of 3, true and
                                // the achievement name string.
                                Program.game._RogueLike_TryShowTrunkChat(new List<string>{ "TrunkBubbleFeedBirds01", "TrunkBubbleFeedBirds02", "TrunkBubbleFeedBirds03" },
                                           3, true, strAchievementName);
                            }
                        }

                        // The throw animation 5018 plays on every machine, whether or not any bird
                        // matched.
                        xView.xEntity.xRenderComponent.SwitchAnimation(5018, Animation.CancelOptions.IgnoreIfPlaying);

                        // Only the server or a local game spawns the seed effect and then passes
                        // it to _EffectMaster_SendSortedAnimatedEffectToClient.
                        if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                        {
                            SortedAnimated xBirdSeed = _EffectMaster_AddEffect(new SortedAnimated(xView.xEntity.xTransform.v2Pos,
                                                                           SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_SeedsThrownByPlayer,
                                                                           RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
                            // Animation 100 and virtual height 1 are set before the effect is
                            // handed to the send call.
                            xBirdSeed.xRenderComponent.AsAnimated().SwitchAnimation(100);
                            xBirdSeed.xRenderComponent.fVirtualHeight = 1;
                            _EffectMaster_SendSortedAnimatedEffectToClient(xBirdSeed);
                        }
                    }
                    else
                    {
                        // Feeding was refused, and the local player gets hints. Outside a run the
                        // town hint shows, and while the active enemy list is not empty the
                        // defeat-enemies hint shows. Both can show for one press.
                        if (CAS.LocalPlayer == xView)
                        {
                            if (!CAS.RogueLikeSession.bInRun)
                            {
                                _RogueLike_TrunkChat_ShowBubble("TrunkTryPetLureInTown01");
                            }
                            // Unlike iEnemies, this counts every entry in lxActiveEnemies,
                            // chickens and defeated ones included.
                            if (Program.game.xEntityMaster.lxActiveEnemies.Count > 0)
                            {
                                _RogueLike_TrunkChat_ShowBubble("TrunkBubbleDefeatEnemies01");
                            }
                        }
                    }
                }
            }

            {
                // Server or local game: the items listed here get their effect applied, and only
                // those continue on to removal; anything else returns at the final else. This role
                // check reads xNetworkInfo.enCurrentRole, while other checks in the method read
                // CAS.NetworkRole.
                if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    if (enItem == ItemCodex.ItemTypes.VegetableJuice)
                    {
                        // Vegetable juice heals 15 through HealBaseDamage and plays the potion
                        // cue.
                        xView.xEntity.xBaseStats.HealBaseDamage(15);
                        xSoundSystem.PlayInterfaceCue("Consume_potion");
                    }
                    else if (xView.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_Arrows) > 0 && xItem.lenCategory.Contains(ItemCodex.ItemCategories.Bow))
                    {
                        // The bow readies only when arrows are in the inventory, the spell or
                        // attack state is cancelable and the bow cooldown has run out. The
                        // animation is 300 plus the facing direction, so direction 2 gives 302.
                        // With arrows present, the branch still matches when these conditions
                        // fail, so the bow reaches the removal step either way.
                        if ((xView.xEntity.bSpellCancelable || xView.xEntity.bAttackCancelable) && xView.xEntity.iBowCooldown <= 0)
                        {
                            xView.xEntity.xRenderComponent.SwitchAnimation((ushort)(300 + xView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                            xView.xEntity.bShieldUp = false;
                            xView.xEntity.bBowReady = true;
                        }
                    }
                    else if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.PetLure))
                    {
                        // In Story mode the lure starts catch mode and closes the menu; every
                        // other mode goes through _Pet_TryLureInRoguelike.
                        if (CAS.GameMode == StateMaster.GameModes.Story)
                        {
                            xView.xEntity.xCatchMode.BeginLure(enItem);
                            xInGameMenu.Exit();
                        }
                        else
                        {
                            _Pet_TryLureInRoguelike(xView, enItem);
                        }
                    }
                    else if (xItem.enType == ItemCodex.ItemTypes._Usable_ButterflySummoner)
                    {
                        // Toggle pattern shared by the butterfly, snow and spring charms. Every
                        // non-stackable Ridiculon owned by this entity is marked for destruction,
                        // and if one of them is the same charm, bNew turns false so no new one is
                        // made. Using the charm while it is active turns it off, and using it
                        // while a different non-stackable charm is active swaps to this one.
                        bool bNew = true;
                        foreach (ISpellInstance iSpell in xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (iSpell.enSubType == ISpellInstance.SubType.Ridiculon && iSpell.xSpellOwner == xView.xEntity && (iSpell as IRidiculonInstance).enStackable == IRidiculonInstance.Stackable.No)
                            {
                                iSpell.bToBeDestroyed = true;
                                if (iSpell.enType == SpellCodex.SpellTypes._Ridiculon_ButterflySwarm) { bNew = false; }
                            }
                        }

                        if (bNew)
                        {
                            // The owner is assigned before RefreshPersistent runs. The butterfly
                            // swarm calls RefreshPersistent, while the other charms call
                            // StartupAndRefresh.
                            _Ridiculon_ButterflySwarmInstance xSpell = _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Ridiculon_ButterflySwarm, xView.xEntity, xView.xEntity.xTransform.v2Pos, true) as _Ridiculon_ButterflySwarmInstance;
                            xSpell.xSpellOwner = xView.xEntity;
                            xSpell.RefreshPersistent();
                        }
                    }
                    else if (xItem.enType == ItemCodex.ItemTypes._Usable_SnowflakeCharm)
                    {
                        bool bNew = true;
                        foreach (ISpellInstance iSpell in xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (iSpell.enSubType == ISpellInstance.SubType.Ridiculon && iSpell.xSpellOwner == xView.xEntity && (iSpell as IRidiculonInstance).enStackable == IRidiculonInstance.Stackable.No)
                            {
                                iSpell.bToBeDestroyed = true;
                                if (iSpell.enType == SpellCodex.SpellTypes._Ridiculon_SnowCharm) { bNew = false; }
                            }

                        }

                        if (bNew)
                        {
                            _Ridiculon_SnowCharm xSpell = _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Ridiculon_SnowCharm, xView.xEntity, xView.xEntity.xTransform.v2Pos, true) as _Ridiculon_SnowCharm;
                            xSpell.xSpellOwner = xView.xEntity;
                            xSpell.StartupAndRefresh();
                        }

                    }
                    else if (xItem.enType == ItemCodex.ItemTypes._Usable_SpringCharm)
                    {
                        bool bNew = true;
                        foreach (ISpellInstance iSpell in xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (iSpell.enSubType == ISpellInstance.SubType.Ridiculon && iSpell.xSpellOwner == xView.xEntity && (iSpell as IRidiculonInstance).enStackable == IRidiculonInstance.Stackable.No)
                            {
                                // The type check comes before the destroy flag here, unlike in the
                                // two charms above; the outcome is the same.
                                if (iSpell.enType == SpellCodex.SpellTypes._Ridiculon_SpringFlowerCharm) { bNew = false; }
                                iSpell.bToBeDestroyed = true;
                            }

                        }

                        if (bNew)
                        {
                            _Ridiculon_SpringFlowerCharm xSpell = _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Ridiculon_SpringFlowerCharm, xView.xEntity, xView.xEntity.xTransform.v2Pos, true) as _Ridiculon_SpringFlowerCharm;
                            xSpell.xSpellOwner = xView.xEntity;
                            xSpell.StartupAndRefresh();
                        }
                    }
                    else if (xItem.enType == ItemCodex.ItemTypes._Usable_GhostCharm)
                    {
                        // The ghost charm only looks at its own spell type, so it toggles apart
                        // from the non-stackable charms. An existing instance is destroyed
                        // together with the GhostTrinket VFX link; otherwise a new one is created.
                        bool bNew = true;
                        foreach (ISpellInstance iSpell in xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (iSpell.enSubType == ISpellInstance.SubType.Ridiculon && iSpell.xSpellOwner == xView.xEntity && iSpell.enType == SpellCodex.SpellTypes._Ridiculon_GhostThingy)
                            {
                                bNew = false;
                                if (xView.xEntity.xRenderComponent.HasVFXChainLink("GhostTrinket"))
                                {
                                    xView.xEntity.xRenderComponent.RemoveVFXChainLink("GhostTrinket");
                                }

                                iSpell.bToBeDestroyed = true;
                            }

                        }

                        if (bNew)
                        {
                            _Ridiculon_GhostEffect xSpell = _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Ridiculon_GhostThingy, xView.xEntity, xView.xEntity.xTransform.v2Pos, true) as _Ridiculon_GhostEffect;
                            xSpell.xSpellOwner = xView.xEntity;
                            // Both xPlayer and xSpellOwner point to the using entity before
                            // StartupAndRefresh runs.
                            xSpell.xPlayer = xView.xEntity;
                            xSpell.StartupAndRefresh();
                        }

                        // After the ghost, fae or spider charm, a purely local game closes the
                        // menu and locks the three inputs for 10. Networked games leave the menu
                        // open.
                        if (xView == CAS.LocalPlayer && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            xInGameMenu.Exit();
                            xInput_Game.Action.iMenuExitLock = 10;
                            xInput_Game.Attack.iMenuExitLock = 10;
                            xInput_Game.Shield.iMenuExitLock = 10;
                        }

                    }
                    else if (xItem.enType == ItemCodex.ItemTypes._Usable_FaeCharm)
                    {
                        // An existing instance of the matched type blocks a new one, but it is
                        // destroyed only when its xNPC is set. A second use while no NPC is
                        // attached leaves it running.
                        bool bNew = true;
                        foreach (ISpellInstance iSpell in xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (iSpell.enSubType == ISpellInstance.SubType.Ridiculon && iSpell.xSpellOwner == xView.xEntity && iSpell.enType == SpellCodex.SpellTypes._Ridiculon_FaeTrinket)
                            {
                                bNew = false;
                                if ((iSpell as _Ridiculon_FaeCharm).xNPC != null)
                                {
                                    iSpell.bToBeDestroyed = true;
                                }
                            }

                        }

                        if (bNew)
                        {
                            _Ridiculon_FaeCharm xSpell = _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Ridiculon_FaeCharm, xView.xEntity, xView.xEntity.xTransform.v2Pos, true) as _Ridiculon_FaeCharm;
                            xSpell.xSpellOwner = xView.xEntity;
                            xSpell.xPlayer = xView.xEntity;
                            // The instance records the current player count. Its exist timer is
                            // set to 50 after StartupAndRefresh, so this value wins over anything
                            // the call sets.
                            xSpell.iPlayersLastFrame = dixPlayers.Count;
                            xSpell.StartupAndRefresh();
                            xSpell.iExistTimer = 50;
                        }

                        if (xView == CAS.LocalPlayer && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            xInGameMenu.Exit();
                            xInput_Game.Action.iMenuExitLock = 10;
                            xInput_Game.Attack.iMenuExitLock = 10;
                            xInput_Game.Shield.iMenuExitLock = 10;
                        }
                    }
                    else if (xItem.enType == ItemCodex.ItemTypes._Usable_SpiderCharm)
                    {
                        // Any existing instance of this type blocks a new one, and it is destroyed
                        // only when it is a _Ridiculon_SpiderCharm.
                        bool bNew = true;
                        foreach (ISpellInstance iSpell in xEntityMaster.dixActiveSpellInstances.Values)
                        {
                            if (iSpell.enSubType == ISpellInstance.SubType.Ridiculon && iSpell.xSpellOwner == xView.xEntity && iSpell.enType == SpellCodex.SpellTypes._Ridiculon_SpiderTrinket)
                            {
                                bNew = false;
                                if (iSpell is _Ridiculon_SpiderCharm)
                                {
                                    iSpell.bToBeDestroyed = true;
                                }
                            }
                        }

                        if (bNew)
                        {
                            _Ridiculon_SpiderCharm xSpell = _EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Ridiculon_SpiderTrinket, xView.xEntity, xView.xEntity.xTransform.v2Pos, true) as _Ridiculon_SpiderCharm;
                            xSpell.xSpellOwner = xView.xEntity;
                            xSpell.StartupAndRefresh();
                            // As with the fae charm, 50 is set after startup so it takes
                            // precedence.
                            xSpell.iExistTimer = 50;
                        }

                        if (xView == CAS.LocalPlayer && CAS.NetworkRole == NetworkHelperInterface.NetworkRole.LocalOnly)
                        {
                            xInGameMenu.Exit();
                            xInput_Game.Action.iMenuExitLock = 10;
                            xInput_Game.Attack.iMenuExitLock = 10;
                            xInput_Game.Shield.iMenuExitLock = 10;
                        }
                    }
                    else if (xItem.enType == ItemCodex.ItemTypes._Misc_GiftBox_Consumable)
                    {
                        // A gift box opens only in a move-cancelable state; otherwise it returns
                        // and is not consumed.
                        if (!xView.xEntity.bMoveCancelable)
                        {
                            return;
                        }

                        // The weights sum to 155: 20 for another gift box, 5 for the masque, and
                        // 10 each for the other 13 items. The third DropChance argument is not
                        // read by the roll below.
                        List<DropChance> itemDrops = new List<DropChance>();

                        itemDrops.Add(new DropChance(20, ItemCodex.ItemTypes._Misc_GiftBox_Consumable, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Honey, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Fur, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_GuardianCrystal, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._OneHanded_WoodenSword, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Shield_WoodenShield, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_PetalBlue, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_PetalPurple, 1));
                        itemDrops.Add(new DropChance(5, ItemCodex.ItemTypes._Facegear_Masque, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_PowerCore, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Turkey, 1));
						itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_YetiDoll, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Season_ShieldPiece, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Season_BrokenGreave, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Season_ArmorScrap, 1));

                        int iTotalWeight = 0;
                        for (int i = 0; i < itemDrops.Count; ++i)
                        {
                            iTotalWeight += itemDrops[i].iChance;
                        }

                        ItemCodex.ItemTypes enItemDropped = ItemCodex.ItemTypes._Misc_GiftBox_Consumable;
                        ushort strAnimId = 42; // Medallion

                        // Next(155) gives 0 to 154, and the entry whose running total first
                        // exceeds the roll wins. For example, a roll of 25 passes the gift box at
                        // 20 and stops at Honey with 30. Rolls 90 to 94 give the masque, since the
                        // eight entries before it total 90. Because the roll is always below the
                        // total, the loop always breaks, and the initial value is only a fallback.
                        int iRoll = CAS.RandomInLogic.Next(iTotalWeight);
                        int iRunningTotal = 0;
                        for (int i = 0; i < itemDrops.Count; ++i)
                        {
                            iRunningTotal += itemDrops[i].iChance;
                            if (iRoll < iRunningTotal)
                            {
                                enItemDropped = itemDrops[i].enItemToDrop;
                                break;
                            }
                        }

                        // The drop is added with _Item_PickUp, and the item-get watcher shows it
                        // using animation 42.
                        _Item_PickUp(enItemDropped, xView, true);
                        _Item_CreateItemGetWatcher(xView, enItemDropped, strAnimId, 0);

                        //Server sends to client.
                        if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
                        {
                            // A server handling a remote player's box tells that client which item
                            // dropped: marker 255, id 18, the connection id, the item as an int
                            // and the animation id, sent reliable and ordered. It then has the box
                            // removed from the client's inventory through
                            // _Inventory_RemotelyRemoveItemOnClient.
                            if (xLocalPlayer != xView)
                            {
                                OutMessage xOut = _Network_CreateMessage();
                                xOut.Write((byte)255);
                                xOut.Write((byte)18);
                                xOut.Write(xView.iConnectionIdentifier);
                                xOut.Write((int)enItemDropped);
                                xOut.Write(strAnimId);

                                _Network_SendMessage(xOut, xView, SequenceChannel.EquipmentChangesOrItemUse_3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);

                                _Inventory_RemotelyRemoveItemOnClient(xView, enItem, 1);
                            }
                        }

                        // Only the local player's open menu is closed.
                        if (xView == xLocalPlayer && xInGameMenu.bInGameMenu)
                        {
                            xInGameMenu.Exit();
                        }
                    }
                    else
                    {
                        // Every other item ends here on a server or local game, without removal or
                        // further processing.
                        return;
                    }
                }
                else
                {
                    //NOTE: Some Items are still on the server rather than client, stop them for sending to server.
                    if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.PetLure))
                    {
                        // Story-mode lures start locally and clear bSend. In other modes
                        // _Pet_TryLureInRoguelike runs and bSend stays set, so the server is told
                        // as well.
                        if (CAS.GameMode == StateMaster.GameModes.Story)
                        {
                            xView.xEntity.xCatchMode.BeginLure(enItem);
                            xInGameMenu.Exit();
                            bSend = false;
                        }
                        else
                        {
                            _Pet_TryLureInRoguelike(xView, enItem);
                        }
                    }
                    else if (xView.xInventory.GetAmount(ItemCodex.ItemTypes._Bow_Arrows) > 0 && xItem.lenCategory.Contains(ItemCodex.ItemCategories.Bow))
                    {
                        // The client readies the bow itself and then tells the server with marker
                        // 255, id 10, 0 and the facing byte on channel 3. bSend is cleared whether
                        // or not the bow readied, so a bow press never goes out through
                        // _Item_SendUse.
                        if (xView.xEntity.bSpellCancelable || xView.xEntity.bAttackCancelable)
                        {
                            if (xView.xEntity.iBowCooldown <=0)
                            {
                                //Point towards Last Direction Pressed

                                if (_Input_IsDirectionStillPressed(xView.xEntity.xInput.byLastDirectionPressed, xInput_Game))
                                {
                                    // The facing changes only if the last pressed direction is
                                    // still held; otherwise the current facing is kept.
                                    xView.xEntity.byAnimationDirection = xView.xEntity.xInput.byLastDirectionPressed;
                                }

                                xView.xEntity.xRenderComponent.SwitchAnimation((ushort)(300 + xView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                                xView.xEntity.bShieldUp = false;
                                xView.xEntity.bBowReady = true;

                                OutMessage xOut2 = _Network_CreateMessage();
                                xOut2.Write((byte)255);
                                xOut2.Write((byte)10);
                                xOut2.Write((byte)0);
                                xOut2.Write(xView.xEntity.byAnimationDirection);

                                _Network_SendMessage(xOut2, 3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                            }
                        }
                        bSend = false;
                    }
                    else if (xItem.enType == ItemCodex.ItemTypes._Misc_GiftBox_Consumable && EntityMaster.UseLocalLoot)
                    {
                        // With local loot, the client rolls the gift box itself below, so the use
                        // is not sent. Without local loot, bSend stays true and the server does
                        // the roll.
                        bSend = false;
                    }

                        // Every use not cleared above is reported by item id, including items the
                        // first chain already handled, such as the health potion and the bird feed
                        // sack.
                        if (bSend)
                    {
                        _Item_SendUse(enItem);
                    }

                    //This item gifts 1 item. It's call is made on either the server or client depending on the net code.
                    if (xItem.enType == ItemCodex.ItemTypes._Misc_GiftBox_Consumable)
                    {
                        // The menu closes on every gift box use on a client, before the checks
                        // that may return.
                        if (xInGameMenu.bInGameMenu)
                        {
                            xInGameMenu.Exit();
                        }

                        // Without local loot the client stops here. The server rolls the box and
                        // removes it from this client remotely.
                        if (!EntityMaster.UseLocalLoot)
                        {
                            return;
                        }

                        // The box is also not consumed when the player cannot move-cancel.
                        if (!xView.xEntity.bMoveCancelable)
                        {
                            return;
                        }

                        // Same table and roll as the server branch. Keep both lists identical so
                        // that local and server loot give the same odds.
                        List<DropChance> itemDrops = new List<DropChance>();

                        itemDrops.Add(new DropChance(20, ItemCodex.ItemTypes._Misc_GiftBox_Consumable, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Honey, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Fur, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_GuardianCrystal, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._OneHanded_WoodenSword, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Shield_WoodenShield, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_PetalBlue, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_PetalPurple, 1));
                        itemDrops.Add(new DropChance(5, ItemCodex.ItemTypes._Facegear_Masque, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_PowerCore, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Turkey, 1));
						itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_YetiDoll, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Season_ShieldPiece, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Season_BrokenGreave, 1));
                        itemDrops.Add(new DropChance(10, ItemCodex.ItemTypes._Misc_Season_ArmorScrap, 1));

                        int iTotalWeight = 0;
                        for (int i = 0; i < itemDrops.Count; ++i)
                        {
                            iTotalWeight += itemDrops[i].iChance;
                        }

                        ItemCodex.ItemTypes enItemDropped = ItemCodex.ItemTypes._Misc_GiftBox_Consumable;
                        ushort strAnimId = 42; // Medallion

                        int iRoll = CAS.RandomInLogic.Next(iTotalWeight);
                        int iRunningTotal = 0;
                        for (int i = 0; i < itemDrops.Count; ++i)
                        {
                            iRunningTotal += itemDrops[i].iChance;
                            if (iRoll < iRunningTotal)
                            {
                                enItemDropped = itemDrops[i].enItemToDrop;
                                break;
                            }
                        }

                        // Unlike the server branch, no message is sent; the box is removed by the
                        // shared step below.
                        _Item_PickUp(enItemDropped, xView, true);
                        _Item_CreateItemGetWatcher(xView, enItemDropped, strAnimId, 0);
                    }
                }

                // Reached by matched server or local-game items and by client uses that did not
                // return. Items in the DontRemoveOnUse category are kept.
                if (!xItem.lenCategory.Contains(ItemCodex.ItemCategories.DontRemoveOnUse))
                {
                    xView.xInventory.RemoveItem(enItem, 1);
                }
            }
        }

        /// <summary>
        /// Reports an item use to the server: id byte 31 followed by the item id as an int, sent
        /// reliable and ordered on channel 3. Within this method, only the client path of _Item_Use
        /// calls it.
        /// </summary>
        public void _Item_SendUse(ItemCodex.ItemTypes enItem)
        {
            Byte byId = 31;
            OutMessage xOut = _Network_CreateMessage();

            xOut.Write(byId);
            xOut.Write((int)enItem);

            _Network_SendMessage(xOut, 3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Fills one quick slot with an item, or clears it. Null gives an empty QuickSlot and any
        /// other item gives an ItemSlot. A slot value outside QuickSlot1 to QuickSlot10 changes no
        /// slot, but weapon assets still load. Nothing is sent over the network here.
        /// </summary>
        public void _Item_QuickItemEquip(ItemCodex.ItemTypes enItem, Equipment.EquipSlot enSlot, PlayerView xView)
        {
            ItemDescription xItem = ItemCodex.GetItemDescription(enItem);

            Equipment.QuickSlot xSlot;
            if (enItem != ItemCodex.ItemTypes.Null)
            {
                xSlot = new Equipment.ItemSlot(enItem);
            }
            else
            {
                xSlot = new Equipment.QuickSlot();
            }

            if (enSlot == Equipment.EquipSlot.QuickSlot1) { xView.xEquipment.xQuickSlot1 = xSlot; }
            else if (enSlot == Equipment.EquipSlot.QuickSlot2) { xView.xEquipment.xQuickSlot2 = xSlot; }
            else if (enSlot == Equipment.EquipSlot.QuickSlot3) { xView.xEquipment.xQuickSlot3 = xSlot; }
            else if (enSlot == Equipment.EquipSlot.QuickSlot4) { xView.xEquipment.xQuickSlot4 = xSlot; }
            else if (enSlot == Equipment.EquipSlot.QuickSlot5) { xView.xEquipment.xQuickSlot5 = xSlot; }
            else if (enSlot == Equipment.EquipSlot.QuickSlot6) { xView.xEquipment.xQuickSlot6 = xSlot; }
            else if (enSlot == Equipment.EquipSlot.QuickSlot7) { xView.xEquipment.xQuickSlot7 = xSlot; }
            else if (enSlot == Equipment.EquipSlot.QuickSlot8) { xView.xEquipment.xQuickSlot8 = xSlot; }
            else if (enSlot == Equipment.EquipSlot.QuickSlot9) { xView.xEquipment.xQuickSlot9 = xSlot; }
            else if (enSlot == Equipment.EquipSlot.QuickSlot10) { xView.xEquipment.xQuickSlot10 = xSlot; }

            // Weapon assets are loaded as soon as a weapon is placed in a quick slot. When
            // clearing, xItem is the description looked up for Null.
            if (xItem.lenCategory.Contains(ItemCodex.ItemCategories.Weapon))
            {
                xWeaponAssetLibrary.LoadAssets(enItem);
            }
        }

        /// <summary>
        /// Puts a spell into one quick slot, always as a SpellSlot, even for SpellTypes.Null. The
        /// item version uses an empty QuickSlot for Null instead.
        /// </summary>
        public void _Spell_Equipped(SpellCodex.SpellTypes enSpell, Equipment.EquipSlot enSlot, PlayerView xView)
        {
            if (enSlot == Equipment.EquipSlot.QuickSlot1) { xView.xEquipment.xQuickSlot1 = new Equipment.SpellSlot(enSpell); }
            else if (enSlot == Equipment.EquipSlot.QuickSlot2) { xView.xEquipment.xQuickSlot2 = new Equipment.SpellSlot(enSpell); }
            else if (enSlot == Equipment.EquipSlot.QuickSlot3) { xView.xEquipment.xQuickSlot3 = new Equipment.SpellSlot(enSpell); }
            else if (enSlot == Equipment.EquipSlot.QuickSlot4) { xView.xEquipment.xQuickSlot4 = new Equipment.SpellSlot(enSpell); }
            else if (enSlot == Equipment.EquipSlot.QuickSlot5) { xView.xEquipment.xQuickSlot5 = new Equipment.SpellSlot(enSpell); }
            else if (enSlot == Equipment.EquipSlot.QuickSlot6) { xView.xEquipment.xQuickSlot6 = new Equipment.SpellSlot(enSpell); }
            else if (enSlot == Equipment.EquipSlot.QuickSlot7) { xView.xEquipment.xQuickSlot7 = new Equipment.SpellSlot(enSpell); }
            else if (enSlot == Equipment.EquipSlot.QuickSlot8) { xView.xEquipment.xQuickSlot8 = new Equipment.SpellSlot(enSpell); }
            else if (enSlot == Equipment.EquipSlot.QuickSlot9) { xView.xEquipment.xQuickSlot9 = new Equipment.SpellSlot(enSpell); }
            else if (enSlot == Equipment.EquipSlot.QuickSlot10) { xView.xEquipment.xQuickSlot10 = new Equipment.SpellSlot(enSpell); }

            // Assets load only for a real spell, not for Null.
            if (enSpell != SpellCodex.SpellTypes.Null)
            {
                xSpellAssetLibrary.LoadAssets(enSpell);
            }

            // Only changes to the local player's own view are sent; changes applied to other views
            // are not re-sent from here.
            if (xLocalPlayer == xView)
            {
                // A client sends id 59, the spell as a ushort and the slot as a byte to the
                // server.
                if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
                {
                    Byte byId = 59;
                    OutMessage xOut = _Network_CreateMessage();
                    xOut.Write(byId);
                    xOut.Write((ushort)enSpell);
                    xOut.Write((byte)enSlot);
                    _Network_SendMessage(xOut, 3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                }
                else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
                {
                    // A server sends the same fields to each other player, adding the local
                    // player's connection id. In a local-only game nothing is sent.
                    foreach (PlayerView xPlayer in dixPlayers.Values)
                    {
                        if (xPlayer != xLocalPlayer)
                        {
                            Byte byId = 59;
                            OutMessage xOut = _Network_CreateMessage();
                            xOut.Write(byId);
                            xOut.Write((ushort)enSpell);
                            xOut.Write((byte)enSlot);
                            xOut.Write(xLocalPlayer.iConnectionIdentifier);
                            _Network_SendMessage(xOut, xPlayer, 3, Lidgren.Network.NetDeliveryMethod.ReliableOrdered);
                        }
                    }                    
                }
            }
        }
    }
}

/*
 * Handles player progression and potion use. When an enemy dies, the server forwards the reward to
 * a remote player, while the local side works out experience from the level gap, scales it by
 * mode, enemy category and party size, then runs each level-up in turn. A level-up applies stat
 * bonuses, plays effects and tells network peers. Helpers work out base HP per level, refill HP,
 * energy, potion charges and arrows, swap pets, and cancel a bow draw. The potion section starts
 * drinking animations and rebuilds the flask item and its quickslots whenever flask capacity
 * changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace SoG
{
   /// <summary>
   /// This is the main type for your game
   /// </summary>
   public partial class Game1 : Microsoft.Xna.Framework.Game
   {


      #region Declarations
      #endregion

      /// <summary>
      /// Experience is granted to a player for an enemy of the given level. Several game modes,
      /// challenges and the "noexp" debug flag grant nothing at all. On a server the reward for a
      /// remote player is not computed here; it is sent to that player, whose own call does the
      /// work. Each threshold crossed then triggers a full level-up.
      /// </summary>
      public void _Player_GrantEXPToPlayer(
          PlayerView xView,
          int iLevelOfEnemy,
          EnemyDescription.Category enEnemyCategory)
      {
         // With no players registered there is no one to reward, and the party-size split below
         // would divide by zero.
         if (this.dixPlayers.Count < 1)
            return;

         // An enemy level of 0 gives no experience at all, before any mode checks.
         if (iLevelOfEnemy == 0)
         {
            return;
         }

         if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike &&
             xGameSessionData.xRogueLikeSession.bChaosMode == true)
         {
            return;
         }

         // In RogueLike mode, one quest and two challenge settings switch off levelling
         // completely.
         if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike)
         {
            if (xGlobalData.WorldRelevantData.enActiveQuest == Quests.QuestCodex.QuestID._RogueLikeQuest_ElmevoChallenge01)
            {
               return;
            }
            if (xGameSessionData.xRogueLikeSession.enBishopChallengeActive == GameSessionData.RogueLikeSession.BishopRunChallenges.NoLevels ||
                xGameSessionData.xRogueLikeSession.enBishopChallengeActive == GameSessionData.RogueLikeSession.BishopRunChallenges.NoLevelsAllElites)
            {
               return;
            }
         }

         if (CAS.IsDebugFlagSet_Release("noexp"))
            return;

         //Precondition: Called on client & server both. 
         byte byMessageType;
         OutMessage xOutMessage;
         // The server does not change a remote player's stats itself. It forwards the enemy level
         // and category and returns, and that player's machine makes the same call for its own
         // view.
         if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server && (xView != xLocalPlayer))  //Server Game 
         {
            byMessageType = NetworkMessage.MessageTypes.GainEXP;
            xOutMessage = this._Network_CreateMessage();
            // A fixed leading byte is written ahead of the message type in this message, unlike
            // the level-up messages further down.
            xOutMessage.Write((byte)253);
            xOutMessage.Write(byMessageType);
            xOutMessage.Write(iLevelOfEnemy);
            xOutMessage.Write((byte)enEnemyCategory);
            this._Network_SendMessage(xOutMessage, xView, (int)SequenceChannel.PlayerStuff_7);
            return;
         }

         // Stays 0 when the enemy is more than 12 levels below the player, because no branch below
         // matches.
         int iGainEXP = 0;

         // The reward is chosen by enemy level minus player level. For example, a level 10 player
         // against a level 12 enemy gets a gap of 2, which is 1000 EXP. Any gap of 5 or more is
         // capped at 2500.
         int iLvlDiff = iLevelOfEnemy - xView.xViewStats.iLevel;
         if (iLvlDiff >= 5)
            iGainEXP = 2500;
         else if (iLvlDiff == 4)
            iGainEXP = 2000;
         else if (iLvlDiff == 3)
            iGainEXP = 1500;
         else if (iLvlDiff == 2)
            iGainEXP = 1000;
         else if (iLvlDiff == 1)
            iGainEXP = 800;
         else if (iLvlDiff == 0)
            iGainEXP = 600;
         else if (iLvlDiff == -1)
            iGainEXP = 500;
         else if (iLvlDiff == -2)
            iGainEXP = 300;
         else if (iLvlDiff == -3)
            iGainEXP = 200;
         else if (iLvlDiff == -4)
            iGainEXP = 100;
         else if (iLvlDiff == -5)
            iGainEXP = 50;
         else if (iLvlDiff == -6)
            iGainEXP = 40;
         else if (iLvlDiff == -7)
            iGainEXP = 30;
         else if (iLvlDiff == -8)
            iGainEXP = 20;
         else if (iLvlDiff == -9)
            iGainEXP = 15;
         else if (iLvlDiff == -10)
            iGainEXP = 10;
         else if (iLvlDiff == -11)
            iGainEXP = 5;
         else if (iLvlDiff == -12)
            iGainEXP = 1;

         //Level 1 help: An additional plus 600 exp.
         if (xView.xViewStats.iLevel == 1)
         {
            // Level 1 players get a flat bonus added on top. Because this is an if/else, they do
            // not also get the RogueLike multiplier.
            iGainEXP += 600;
         }
            
         else if (CAS.GameMode == StateMaster.GameModes.RogueLike)
         {
            // A gap of 2 in RogueLike gives (int)(1000 * 1.6) = 1600.
            iGainEXP = (int)(iGainEXP * 1.6f);
         }

         // Bosses and minibosses multiply the reward without any party split or minimum. So a zero
         // reward from a large level gap stays 0 even for a boss.
         if (enEnemyCategory == EnemyDescription.Category.Boss)
         {
             iGainEXP *= 4;
         }
         else if (enEnemyCategory == EnemyDescription.Category.Miniboss)
         {
             iGainEXP *= 2;
         }
         else
         {
            // Normal enemies split the reward among the party, then boost it for group size. With
            // 2 players, 1600 / 2 = 800, then 800 * (0.7 + 0.6) = 1040. A solo player keeps the
            // whole amount with no boost.
            iGainEXP /= dixPlayers.Count;
            if (this.dixPlayers.Count > 1)
            {
               iGainEXP = (int)(iGainEXP * (0.7f + this.dixPlayers.Count * 0.3f));
            }
            // Normal enemies always give at least 1 EXP, even past the 12-level gap.
            if (iGainEXP < 1)
               iGainEXP = 1;
         }

         xView.xViewStats.iEXP += (uint)iGainEXP;

         // This is a while loop, so one large reward can cause several level-ups in a row.
         while (xView.xViewStats.iEXP >= xView.xViewStats.iEXPForNext)
         {
            // Max HP is saved before the bonus is applied, so the RogueLike branch below can add
            // the exact increase to current HP.
            int iDifferenceBetweenMaxHPs = xView.xEntity.xBaseStats.iMaxHP;
            // Every threshold after the first is a fixed 10000. The amount is taken off and any
            // leftover is halved. For example, 13000 EXP becomes 3000 and then 1500 toward the
            // next level.
            xView.xViewStats.iEXPForPrevious = xView.xViewStats.iEXPForNext;
            xView.xViewStats.iEXPForNext = 10000;
            xView.xViewStats.iEXP -= xView.xViewStats.iEXPForNext;
            if (xView.xViewStats.iEXP > 0)
                xView.xViewStats.iEXP /= 2;

            // Each level gives one talent point and one silver skill point. While iLevel is still
            // the old value (before _Player_ApplyLvUpBonus raises it), levels of 6 or more that
            // divide by 3 also give a gold point. That means reaching levels 7, 10, 13 and so on.
            xView.xViewStats.iTalentPoints++;
            if (xView.xViewStats.iLevel < 6 || (xView.xViewStats.iLevel % 3) > 0)
            {
               xView.xViewStats.iSkillPointsSilver++;
            }
            else
            {
               xView.xViewStats.iSkillPointsSilver++;
               xView.xViewStats.iSkillPointsGold++;
            }

            // This raises base stats and iLevel. It must run after the skill point check, which
            // reads the old level.
            _Player_ApplyLvUpBonus(xView);

            // The prompts, flags, menu plate and quick-level option below only apply to the player
            // on this machine.
            if (this.xLocalPlayer == xView)
            {
               if (this.xLocalPlayer.xViewStats.iGetTotalSkillLevel() == 0)
               {
                  // If no skills have been learned yet, the flag is removed so that the trigger
                  // fired next can run its level-up spell event again.
                  xGameSessionData.henActiveFlags.Remove(FlagCodex.FlagID._LevelUpSpell);
               }

               this._Trigger_HandleTriggerEvent(FlagCodex.FlagID._LevelUpSpell);
               
               // The companion level-up hint appears only once. Its story flags must be in the
               // right state and neither the bag nor the companion display may be showing. Adding
               // the _Nanagami_011middle flag afterwards stops it from showing again.
               if ((xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Nanagami_009end)) &&
                   (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Nanagami_013middle)) &&
                   (xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Nanagami_009middle)) &&
                   (!xGameSessionData.henActiveFlags.Contains(FlagCodex.FlagID._Nanagami_011middle)) &&
                   (xLocalPlayer.xGUIStuff.xBag.iDisplayTimeLeft <= 0) &&
                   (xLocalPlayer.xGUIStuff.xNaniva.iDisplayTimeLeft <= 0))
               {
                  Program.game.xLocalPlayer.xGUIStuff.SetHeyListen(CAS.GetLibraryText("DialogueSnippets", "NanivaHeyListen_LevelUp"),
                      CAS.TranslationExists("DialogueSnippets", "NanivaHeyListen_LevelUp"));
                  Program.game.xGameSessionData.henActiveFlags.Add(FlagCodex.FlagID._Nanagami_011middle);
               }

               this.xInGameMenu.bHasLeveled = true;
               // The level text plate is rebuilt from the new level number, so it has to come
               // after _Player_ApplyLvUpBonus.
               this.xInGameMenu.txLevelTextTexture = _InGameMenu_RemakeTextPlate(this.xInGameMenu.txLevelTextTexture,
                   xLocalPlayer.xViewStats.iLevel.ToString());

               if ( CAS.GameMode == StateMaster.GameModes.RogueLike &&
                    xGlobalData.xLocalRoguelikeData.CanQuickLevel(xLocalPlayer) )
               {
                  xLocalPlayer.xGUIStuff.bCanQuickLevel = true;
               }
            }

            // The burst effect follows the player because it shares the entity's transform and
            // uses its render component as parent.
            SortedAnimated gueEffect = this._EffectMaster_AddEffect(
                new SortedAnimated(Vector2.Zero,
                    SortedAnimated.SortedAnimatedEffects._GUIEffects_LevelupExplosion,
                    RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded));
            gueEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
            gueEffect.xParentRC = xView.xEntity.xRenderComponent;

            // Sixty beam segments are stacked upward, each stretched 10x vertically. The first
            // sits at -43 and the last at -43 - 59 * 10 = -633.
            for (int i = 0; i < 60; i++)
            {
               gueEffect = this._EffectMaster_AddEffect(
                   new SortedAnimated(Vector2.Zero,
                       SortedAnimated.SortedAnimatedEffects._GUIEffects_LevelupBeam,
                       RenderMaster.SubRenderLayer.Unregistered,
                       Level.WorldRegion.NotLoaded));
               gueEffect.xRenderComponent.xTransform = xView.xEntity.xTransform;
               gueEffect.xRenderComponent.v2Scale = new Vector2(1f, 10f);
               gueEffect.xRenderComponent.v2OffsetRenderPos = new Vector2(0f, -43f - i * 10f);
               gueEffect.xParentRC = xView.xEntity.xRenderComponent;
            }

            // The entity flashes white and its effect timer and level-up loop are started,
            // alongside the level-up sound.
            xView.xEntity.xRenderComponent.SetEffect(this.dsxEffects["FlashWhite"], 10);
            xView.xEntity.xRenderComponent.iEffectTimer = 120;
            xView.xEntity.iLevelUpEffectLoop = 1;
            this.xSoundSystem.PlayCue("LevelUp", xView.xEntity);

            // Outside RogueLike, a living player is fully restored on level-up, including arrows.
            if (!xView.xViewStats.bIsDead && xStateMaster.enGameMode != StateMaster.GameModes.RogueLike)
            {
                xView.xEntity.xBaseStats.iHP = xView.xEntity.xBaseStats.iMaxHP;
                xView.xEntity.xBaseStats.iEP = xView.xEntity.xBaseStats.iMaxEP;
                this._Player_RefreshArrows(xLocalPlayer);
            }
            else if (xStateMaster.enGameMode == StateMaster.GameModes.RogueLike && !xView.xViewStats.bIsDead)
            {
                //Increase current HP by the same amount the MaxHP was increased!
                int iMaxHP = (xView.xEntity.xBaseStats.iMaxHP - iDifferenceBetweenMaxHPs);
                // In RogueLike, current HP only goes up by the amount max HP gained.
                // _ichkHPBalance is raised by the same amount so the two stay in step.
                xView.xEntity.xBaseStats.iHP += iMaxHP;
                xView.xEntity.xBaseStats._ichkHPBalance += iMaxHP;
            }

            //Network magic:
            if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Server)
            {
               // The server tells every remote player about the level-up. It writes the local
               // player's connection identifier each time, whichever view actually levelled.
               foreach (PlayerView xOtherPlayerView in this.dixPlayers.Values)
               {
                  if (xOtherPlayerView != xLocalPlayer)
                  {
                     byMessageType = NetworkMessage.MessageTypes.PlayerLevelUp;

                     xOutMessage = this._Network_CreateMessage();
                     xOutMessage.Write(byMessageType);
                     xOutMessage.Write(xLocalPlayer.iConnectionIdentifier);

                     this._Network_SendMessage(xOutMessage, xOtherPlayerView, (int)SequenceChannel.PlayerStuff_7);
                  }
               }
            }
            else if (xNetworkInfo.enCurrentRole == NetworkHelperInterface.NetworkRole.Client)
            {
               byMessageType = NetworkMessage.MessageTypes.PlayerLevelUp;

               xOutMessage = this._Network_CreateMessage();
               xOutMessage.Write(byMessageType);
               //No conenction identifier on client side.

               this._Network_SendMessage(xOutMessage, (int)SequenceChannel.PlayerStuff_7);
            }

         }


      }

      /// <summary>
      /// Raises base stats for one level and then increments iLevel. The HP gain uses the level
      /// before the increment: 3 + min(25, level) * 2, so going from 1 to 2 gives +5, and every
      /// level from 25 onward gives +53.
      /// </summary>
      public void _Player_ApplyLvUpBonus(PlayerView xView)
      {
         xView.xEntity.xBaseStats.iBaseMaxHP += 3 + Math.Min(25, (int)xView.xViewStats.iLevel) * 2;
         xView.xEntity.xBaseStats.iBaseATK += 4;
         // The _ichk fields are raised by twice the base amount, so they stay at double their base
         // stat.
         xView.xEntity.xBaseStats._ichkBaseATK += 8;
         xView.xEntity.xBaseStats.iBaseMATK += 2;
         xView.xEntity.xBaseStats._ichkBaseMATK += 4;
         xView.xViewStats.iLevel++;

         //This level up function does not effect the current HP/EP/MaxEP of the player. 
         //These things must be done out here.
      }

      /// <summary>
      /// Gives base max HP for a level by adding the same per-level gains as _Player_ApplyLvUpBonus
      /// to a starting 100. Level 1 gives 100, and level 3 gives 100 + 5 + 7 = 112.
      /// </summary>
      public int _Player_CalculateBaseMaxHPOfLevel(int iLevel)
      {
         int iReturn = 100;

         for (int i = 1; i < iLevel; i++)
         {
            iReturn += (3 + Math.Min(25, i) * 2);
         }

         return iReturn;
      }

      #region Arrow Stealth Ability System

      /// <summary>
      /// Only clients send this request; the server and single player return at once.
      /// </summary>
      public void _Player_ClientRequestLockedState(bool bEnter)
      {
         if (xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            return;

         OutMessage xOutMessage = this._Network_CreateMessage();
         xOutMessage.Write(NetworkMessage.MessageTypes.LockingState);
         xOutMessage.Write(bEnter);

         this._Network_SendMessage(xOutMessage, (int)SequenceChannel.PlayerStuff_7);
      }

      /// <summary>
      /// Removes the current pet's bonuses before adding the new pet's, so bonuses never stack.
      /// Equipping the pet that is already active does nothing.
      /// </summary>
      public void _Player_EquipPet(PlayerView xView, PetInfo xInfo, bool bSendInNetwork)
      {
         if (xInfo == xView.xEquipment.xActivePet)
            return;

         if (xView.xEquipment.xActivePet != null)
         {
            this._Pet_RemovePetBonuses(xView.xEquipment.xActivePet);
         }

         this._Pet_AddPetBonuses(xInfo);
         xView.xEquipment.xActivePet = xInfo;
      }

      #region Helper Functions

      /// <summary>
      /// Refills every player: HP to max, energy to max unless the BerserkModeDMG buff is active,
      /// and all recharging potions set to 1. The potion recharge pool is set to 5, and potion
      /// icons are marked for redraw.
      /// </summary>
      public void _Players_RefreshHPAndReusables(bool bWithEffect = false)
      {
         foreach (PlayerView xView in this.dixPlayers.Values)
         {
            // The missing HP is measured before the refill, because the heal number and effect
            // need it.
            int iHPDiff = xView.xEntity.xBaseStats.iMaxHP - xView.xEntity.xBaseStats.iHP;

            xView.xEntity.xBaseStats.iHP = xView.xEntity.xBaseStats.iMaxHP;
            if (!xView.xEntity.xBaseStats.IsBuffActive(
                BaseStats.StatusEffectSource.BerserkModeDMG))
            {
                xView.xEntity.xBaseStats.iEP = xView.xEntity.xBaseStats.iMaxEP;
            }

            for (int i = 0; i < xView.xInventory.lxPotionsRecharging.Count; i++)
            {
               xView.xInventory.lxPotionsRecharging[i].fLeftOnRecharge = 1f;
            }

            ItemDescription.ReRenderPotionIcon = true;
            xView.xEntity.iPotionRechargePool = 5;

            // The heal watcher, sound and green number only play for players who were actually
            // hurt.
            if (bWithEffect && iHPDiff > 0)
            {
               this._EntityMaster_AddWatcher(new Watchers.FullHealWatcher(xView), true);
               this.xSoundSystem.PlayCue("Spells_Heal", xView.xEntity.xTransform);
               this._EffectMaster_AddEffect(
                   new DamageNumbers(xView.xEntity.xTransform.v2Pos + new Vector2(-3f, -20f),
                                   iHPDiff,
                                   false,
                                   NoticeNumbers.NumberTileset.GreenNumbers,
                                   false));
            }
         }

         // Arrows are refilled once at the end, for the local player only.
         this._Player_RefreshArrows(xLocalPlayer);
      }

      /// <summary>
      /// Quiver size counts only while the wooden bow is in the inventory; without it the result is
      /// 0. The quiver key item adds 5 to the base size, and the RogueLike _MaxArrows perk adds its
      /// own amount on top.
      /// </summary>
      public int _Player_GetMaxArrows(PlayerView xView)
      {
         if (xView.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Bow_WoodenBow))
         {
            int iMaxArrows = SpellVariable.GetInt(SpellVariable.Handle.Misc_BaseQuiverSize);

            if (xView.xInventory.GetAmount(ItemCodex.ItemTypes._KeyItem_Quiver) > 0)
            {
                iMaxArrows += 5;
            }

            if (CAS.GameMode == StateMaster.GameModes.RogueLike &&
                xView.xViewStats.lenActivatedPerks.Contains(RogueLikeMode.Perks._MaxArrows))
            {
                iMaxArrows += SpellVariable.GetInt(SpellVariable.Handle.Perks_MaxArrows_AmountOfArrows);
            }

            return iMaxArrows;
         }

         return 0;
      }

      /// <summary>
      /// Sets the arrow count to the full quiver size from _Player_GetMaxArrows. It only does this
      /// when the bow is owned, so players without a bow are never given arrows.
      /// </summary>
      public void _Player_RefreshArrows(PlayerView xView)
      {
         if (xView.xInventory.denxInventory.ContainsKey(ItemCodex.ItemTypes._Bow_WoodenBow))
         {
            xView.xInventory.SetItemAmount(ItemCodex.ItemTypes._Bow_Arrows,
                this._Player_GetMaxArrows(xView));
         }
      }

      /// <summary>
      /// If the local player is in the animation range Utility.IsWithinRange checks for 320 to 339,
      /// the bow is lowered and the directional animation is switched. A client also sends a
      /// three-byte notice to the server.
      /// </summary>
      public void _Player_OnInputRecheck()
      {
         // Returns early when the player, entity or render component is not set up yet, because
         // each is dereferenced below.
         if ((this.xLocalPlayer == null) || (this.xLocalPlayer.xEntity == null) ||
             (this.xLocalPlayer.xEntity.xRenderComponent == null))
         {
             return;
         }

         if (Utility.IsWithinRange(xLocalPlayer.xEntity.xRenderComponent.iActiveAnimation,
             320, 339))
         {
            this.xLocalPlayer.xEntity.bBowReady = false;
            this.xLocalPlayer.xEntity.xRenderComponent.SwitchAnimation(
                xLocalPlayer.xEntity.byAnimationDirection,
                Animation.CancelOptions.IgnoreIfPlaying);
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                OutMessage xMsg = this._Network_CreateMessage();
                xMsg.Write((byte)252);
                xMsg.Write((byte)7);
                xMsg.Write((byte)0);
                this._Network_SendMessage(xMsg, (int)SequenceChannel.PlayerStuff_7);
            }
         }
      }

      #endregion

      #endregion

      #region Potion Systems

      /// <summary>
      /// Starts drinking a potion: it picks the matching equipped potion, plays the animation for
      /// its type, and stores it in xPotionToDrink for the drink to finish later. Clients also tell
      /// the server; the server and single player stop after storing it.
      /// </summary>
      public void _Player_UsePotion(PlayerView xView, ItemCodex.ItemTypes enType)
      {
         Inventory.EquippedPotion xDrink = null;
         foreach (Inventory.EquippedPotion xPot in xView.xInventory.lxEquippedPotions)
         {
            if (xPot.enType == enType)
            {
               xDrink = xPot;
               break;
            }
         }

         // A remote player on this machine may not have the potion in its local inventory. A new
         // potion of that type is made so their drink still plays. The local player with no such
         // potion equipped gets nothing.
         if(xDrink == null && xView != this.xLocalPlayer)
         {
             xDrink = new Inventory.EquippedPotion(enType);
         }

         if (xDrink != null)
         {
            // A client ignores a repeat of the same potion type while its drink cooldown is still
            // running, so one drink cannot be sent twice.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client &&
                xView.xEntity.iClientDrinkCooldown > 0 &&
                xView.xEntity.xPotionToDrink.enType == enType)
            {
                if (CAS.DebugAssert(true))
                {
                    CAS.AddChatMessage("Client Potion Combo Guard Triggered");
                }
                return;
            }

            float fSpeedMultiplier = 1f;
            // Drinking during a perfect stance uses up the guard bonus and plays the animation
            // three times as fast.
            if (xView.xEntity.xBaseStats.bPerfectStance == true)
            {
               xView.xEntity.xBaseStats.iPerfectGuardBonus = 0;
               fSpeedMultiplier = 3;
            }

            // The attack cooldown is set on every drink, even when the type has no animation.
            xView.xEntity.iAttackCooldown = SpellVariable.GetInt(SpellVariable.Handle.Misc_AttackCooldownOnCancelExploitInFrames);

             if (enType == ItemCodex.ItemTypes._PotionType_Health)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2310, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }
             else if (enType == ItemCodex.ItemTypes._PotionType_Spirit)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2313, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }
             else if (enType == ItemCodex.ItemTypes._PotionType_Arrow)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2311, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }
             else if (enType == ItemCodex.ItemTypes._PotionType_Damage)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2312, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }
             else if (enType == ItemCodex.ItemTypes._PotionType_Wealth)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2314, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }
             else if (enType == ItemCodex.ItemTypes._PotionType_Loot)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2315, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }
             else if (enType == ItemCodex.ItemTypes._PotionType_Chicken)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2316, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }
             else if (enType == ItemCodex.ItemTypes._PotionType_Speed)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2317, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }
             else if (enType == ItemCodex.ItemTypes._PotionType_Crit)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2318, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }
             else if (enType == ItemCodex.ItemTypes._PotionType_Lightning)
             {
                 xView.xEntity.xRenderComponent.SwitchAnimation(
                     2309, Animation.CancelOptions.IgnoreIfPlaying,
                     fSpeedMultiplier);
             }

            // This is stored even for types that match no animation branch above.
            xView.xEntity.xPotionToDrink = xDrink;

            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
               return;
            }
            else if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
               OutMessage xMessage = this._Network_CreateMessage();
               xMessage.Write(NetworkMessage.MessageTypes.PlayerUsesMedicine);
               xMessage.Write((int)enType);
               this._Network_SendMessage(xMessage, (int)SequenceChannel.PlayerStuff_7);
            }
         }
      }

      /// <summary>
      /// Changes flask capacity: a value of 0 or more sets it, and the default of -1 adds one. The
      /// flask item is then rebuilt: all three sizes are cleared and one is picked by count, with 1
      /// for single, 2 for duo and anything else for trio. Potion quickslots are updated to match.
      /// </summary>
      public void _Player_GetPotionFlask(PlayerView xView, int iMaxPots = -1)
      {
         if (iMaxPots >= 0)
         {
            xView.xInventory.iMaxPotions = iMaxPots;
         }
         else
         {
            xView.xInventory.iMaxPotions++;
         }

         this.xLocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._Usable_PotionSingle, 0);

         this.xLocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._Usable_PotionDuo, 0);

         this.xLocalPlayer.xInventory.SetItemAmount(ItemCodex.ItemTypes._Usable_PotionTrio, 0);
         ItemCodex.ItemTypes enPotType;
         // When there is exactly one flask and none of the three sizes is on a quickslot, the
         // single flask is placed in the first free quickslot.
         if (xView.xInventory.iMaxPotions == 1)
         {
            enPotType = ItemCodex.ItemTypes._Usable_PotionSingle;

             if (!this.xLocalPlayer.xEquipment.IsItemInQuickslot(
                 ItemCodex.ItemTypes._Usable_PotionSingle) &&
                 !this.xLocalPlayer.xEquipment.IsItemInQuickslot(
                     ItemCodex.ItemTypes._Usable_PotionDuo) &&
                 !this.xLocalPlayer.xEquipment.IsItemInQuickslot(
                     ItemCodex.ItemTypes._Usable_PotionTrio))
             {
                 Equipment.EquipSlot xSlot = this.xLocalPlayer.xEquipment.FindFirstFreeQuickSlot();
                 this._Player_EquipNewQuickslot(this.xLocalPlayer,
                     new Equipment.ItemSlot(ItemCodex.ItemTypes._Usable_PotionSingle), xSlot);
             }
         }
         else if (xView.xInventory.iMaxPotions == 2)
         {
            enPotType = ItemCodex.ItemTypes._Usable_PotionDuo;
         }
         else
         {
            enPotType = ItemCodex.ItemTypes._Usable_PotionTrio;
         }

         // With a capacity of 0, the flask types stay cleared and no flask item is given.
         if (xView.xInventory.iMaxPotions > 0)
        {
            xLocalPlayer.xInventory.SetItemAmount(enPotType, 1);
        }

         Dictionary<int, Equipment.QuickSlot> dSlotInfo = 
             new Dictionary<int, Equipment.QuickSlot>();

         // Quickslots 1 to 10 holding potion-category items are collected first and only changed
         // afterwards. This is done only for the local player.
         if (xView == this.xLocalPlayer)
         {
            for (int i = 1; i <= 10; i++)
            {
               Equipment.QuickSlot xSlotInfo = xView.xEquipment.GetQuickSlotByNumber(i);
               if (xSlotInfo != null)
               {
                  if (xSlotInfo is Equipment.ItemSlot)
                  {
                     if ((xSlotInfo as Equipment.ItemSlot).xDescription.lenCategory.Contains(
                         ItemCodex.ItemCategories.Potion))
                     {
                        dSlotInfo[i] = xSlotInfo;
                     }
                  }
               }
            }
         }

         // Each collected slot gets the current flask type, or is emptied when capacity is 0.
         foreach (KeyValuePair<int, Equipment.QuickSlot> kvPair in dSlotInfo)
         {
            if (xView.xInventory.iMaxPotions > 0)
            {
               xView.xEquipment.SetQuickSlotByNumber(new Equipment.ItemSlot(enPotType), kvPair.Key);
            }
            else
            {
               xView.xEquipment.SetQuickSlotByNumber(new Equipment.QuickSlot(), kvPair.Key);
            }
         }

         ItemDescription.ReRenderPotionIcon = true;
      }

      #endregion
   }


}

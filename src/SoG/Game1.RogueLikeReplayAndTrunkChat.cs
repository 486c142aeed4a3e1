/*
 * Roguelike-mode helpers on the partial game class. They leave a replay and restore the session,
 * sync the replay privacy setting with Steam leaderboards, and unpack boxed furniture. They also
 * show trunk chat bubbles, pick the next dojo belt reward, and apply a new catalyst count. The
 * trunk chat path runs in order: _RogueLike_TryShowTrunkChat checks mode and options, applies a
 * frame-based global cooldown and a weighted random roll, asks
 * _RogueLike_TrunkChat_CheckConceptAge about repeats, then picks an unused line and hands it to
 * _RogueLike_TrunkChat_ShowBubble. Repeat tracking lives in xGlobalData.xLocalRoguelikeData: the
 * used-line set, the concept dictionary and the recent timepoint list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using Watchers;
using Lidgren.Network;
using Bagmen;


namespace SoG
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public void _RogueLike_ExitReplay()
        {
            Program.game.xReplayMenu = null;
            // OnDestroy runs on each active spell before the dictionary is cleared; clearing first
            // would drop the instances without their cleanup.
            foreach (var v in xEntityMaster.dixActiveSpellInstances.Values)
            {   v.OnDestroy();   }
            xEntityMaster.dixActiveSpellInstances.Clear();

            // The broadcast decision uses the role stored in enReplayOverride_TrueRole, not
            // CAS.NetworkRole as NewCatalystLevel does.
            if (xNetworkInfo.enReplayOverride_TrueRole == NetworkHelperInterface.NetworkRole.Server)
            {
                // Field order is the system type byte, the info byte, the local player's server
                // number, then the sub-signal byte; the receiving side must read in this same
                // order.
                OutMessage msgResume = Program.game._Network_CreateMessage(NetworkMessageType._System, true);
                msgResume.Write((byte)SystemMessageType.StunToSend);
                msgResume.Write((byte)AdditionalMessageInfo.SubSystemSignalType);
                msgResume.Write(CAS.LocalPlayer.xEntity.byPlayerNumberOnServer);
                msgResume.Write((byte)SubSystemSignalType.Debug_Stun_Cancel);
                Program.game._Network_SendMessage(msgResume, SequenceChannel.StateStuff_4, NetDeliveryMethod.ReliableOrdered);               
            }

            xInput_Game.xPlayingReplay = null;
            xStateMaster.xGameOverControl.bGoingToRespawn = true;
            xGameSessionData.xRogueLikeSession.bHasTimeShiftCrystal = false;
            xGameSessionData.xRogueLikeSession.bJustUsedTimeShiftCrystal = false;

            // Runs before _Level_PrepareSwitch, so the level switch starts from the restored
            // session rather than the replay's state.
            _RogueLike_Replays_RestoreSessionFromReplay();
            
            _Level_PrepareSwitch(LevelBlueprint.GetBlueprint(Level.ZoneEnum.RogueLike_NewArcadia), 2, 1);
        }


        /// <summary>
        /// Settings per the branch comments: 0 is none, 1 is friends only, 2 is both. An unchanged
        /// setting returns at once. The new value is stored before the cheater check, so a flagged
        /// cheater keeps the local setting but no leaderboard is touched.
        /// </summary>
        public void _RogueLike_ChangeReplayPrivacy(byte byNewSetting)
        {
            if (byNewSetting == CAS.LocalRogueLikeData.byReplayPrivacySetting)  {   return;   }
            CAS.LocalRogueLikeData.byReplayPrivacySetting = byNewSetting;

            if (SteamworksMan.bIsConfirmedCheater)  {   return;  }  //no changing cheater leaderboards for you
                

            #region Get stats and replay to upload
            Replay toUpload = null;
            ShopMenu.CinemaMenu.CinemaMenuEntry infoToUpload = null;
            GlobalData.RogueLikePersistentData.HighScoreEntry rank1Entry = null;
            // Every setting of 1 or more loads the best local highscore replay and makes it
            // CAS.RogueLikeSession.xLastRunReplay, even a value above 2 that no branch below
            // handles.
            if (byNewSetting >= 1)
            {
                List<ShopMenu.CinemaMenu.CinemaMenuEntry> globalReplays = _RogueLike_Replays_CreateCinemaMenuEntriesFromDirectory(sAppData + "Replays/Highscore");
                // Starting at 0 with a strict greater-than means entries scoring 0 or less are
                // never picked and ties keep the first found. For example, scores 120, 300, 300
                // select the first 300. If nothing qualifies, toUpload stays null and no upload
                // happens.
                int bestScore = 0;
                foreach (ShopMenu.CinemaMenu.CinemaMenuEntry entry in globalReplays)
                {
                    if (entry.iScore > bestScore)
                    {
                        bestScore = entry.iScore; infoToUpload = entry;
                    }
                }

                if (infoToUpload != null)
                {
                    toUpload = _RogueLike_Replays_LoadReplayFromFile(infoToUpload.sFullPathToReplay);
                    toUpload.sFullPathIfAny = infoToUpload.sFullPathToReplay;
                    rank1Entry = new GlobalData.RogueLikePersistentData.HighScoreEntry(toUpload);
                    CAS.RogueLikeSession.xLastRunReplay = toUpload;
                }
            }  
            #endregion


            if (byNewSetting == 2)      //Wants to upload to both lbs
            {
                if (toUpload != null)
                {
                    // Setting 2 uploads the entry to the friends board and leaves the public board
                    // untouched.
                    _Leaderboards_UploadEntryToSteamLeaderboards(rank1Entry, toUpload, "replays_friends06");
                    SteamworksMan.xSteamData.byReplayUploadState = 9;
                }   
            }
            else if (byNewSetting == 1)     //Wants to upload to friends only, make sure it's not still on public lb
            {
                // The public entry is nulled before the friends upload, and is nulled even when no
                // local replay qualified.
                _Leaderboards_NullEntryOnLeaderboards("replays_public06");
                if (toUpload != null)
                {
                    _Leaderboards_UploadEntryToSteamLeaderboards(rank1Entry, toUpload, "replays_friends06");
                    SteamworksMan.xSteamData.byReplayUploadState = 9;
                }
            }
            else if (byNewSetting == 0)     //Wants nothing. make sure it's not on either
            {
                _Leaderboards_NullEntryOnLeaderboards("replays_public06");
                _Leaderboards_NullEntryOnLeaderboards("replays_friends06");
            }            
        }



        /// <summary>
        /// Works only in RogueLike mode.
        /// </summary>
        public void _RogueLike_TakeFurnitureOutOfBox()
        {
            if (CAS.GameMode != StateMaster.GameModes.RogueLike)
            {  return;  }   // How???
            

            // The flag and the dictionary are both reset after unpacking, so a second call does
            // nothing until furniture is boxed again.
            if (xGlobalData.xLocalRoguelikeData.bFurnitureInBox)
            {
                xGlobalData.xLocalRoguelikeData.bFurnitureInBox = false;
                foreach (var v in xGlobalData.xLocalRoguelikeData.deniOwnedFurniture)
                {
                    // SetItemAmount overwrites the inventory count with the stored amount rather
                    // than adding to it.
                    xLocalPlayer.xInventory.SetItemAmount(v.Key, v.Value);
                }
                xGlobalData.xLocalRoguelikeData.deniOwnedFurniture.Clear();
            }
        }



        /// <summary>
        /// Returns true only when a bubble was requested. It returns false during a replay, in
        /// arena practice or with the trunk option off. bIgnoreLatestBanterTime skips only the
        /// timepoint checks, not the concept-age or used-line checks.
        /// </summary>
        public bool _RogueLike_TryShowTrunkChat(List<string> lsPossibilities, int iMinimumAgeBeforeConceptRepeat, bool bIgnoreLatestBanterTime = false, string sOverrideConceptName = "", bool bTriggerGlobalCooldown = true, int iDelayFor = 0, int iDisplayTime = -1)
        {
            if (xGameSessionData.xRogueLikeSession.bInReplay || CAS.RogueLikeSession.bInArenaPractice || !CAS.LocalRogueLikeData.bOption_TrunkActivated)       { return false; }

            if(xGlobalData.xLocalRoguelikeData.liLatestTrunkBanterTimePoints.Count > 0 && !bIgnoreLatestBanterTime) 
            {
                uint iTimeLastBanterWasUsed = xGlobalData.xLocalRoguelikeData.liLatestTrunkBanterTimePoints[xGlobalData.xLocalRoguelikeData.liLatestTrunkBanterTimePoints.Count - 1];
                // A hard cooldown of 1200 frames after the most recent timepoint.
                if(xStateMaster.iInGameFrameUpdates - iTimeLastBanterWasUsed <= 1200)
                {   return false;   }

                // Weight starts at 1, gains 2 per timepoint under 7200 frames old and 1 per
                // timepoint under 18000. The roll passes only when Next returns 0, a 1-in-weight
                // chance. For example, ages 2000, 10000 and 30000 give 1+2+1+0 = 4, so 1 in 4.
                int iCumulatedWeight = 1;
                for (int i = 0; i < xGlobalData.xLocalRoguelikeData.liLatestTrunkBanterTimePoints.Count; i++)
                {
                    uint iPrevBanterFactor = xStateMaster.iInGameFrameUpdates - xGlobalData.xLocalRoguelikeData.liLatestTrunkBanterTimePoints[i];
                    if (iPrevBanterFactor < 60 * 120)
                    {   iCumulatedWeight += 2;   }
                    else if(iPrevBanterFactor < 60 * 300)
                    {   iCumulatedWeight += 1;   }
                }

                if(CAS.RandomInVisual.Next(iCumulatedWeight) > 0)
                {   return false;   }
            }


            // The concept key is the override name, or else all possibilities joined in order:
            // ["A","B"] gives "AB". The same list therefore always maps to the same key.
            string sTrunkChatConcept = "";
            if (sOverrideConceptName != "")
            {   sTrunkChatConcept = sOverrideConceptName;   }
            else
            {
                for (int i = 0; i < lsPossibilities.Count; i++)
                {   sTrunkChatConcept += lsPossibilities[i];   }
            }  
            
            if(!_RogueLike_TrunkChat_CheckConceptAge(sTrunkChatConcept, iMinimumAgeBeforeConceptRepeat))
            {    return false;   }
            

            // Lines already in the used set are filtered from a copy. A single-line list is never
            // filtered, and i-- keeps the index on the element that shifted into the removed slot.
            List<string> lsPool = lsPossibilities.ToList();
            if (lsPool.Count > 1)
            {
                for(int i = 0; i < lsPool.Count; i++)
                {
                    string sCheckThis = lsPool[i];
                    if(xGlobalData.xLocalRoguelikeData.hsUsedTrunkBanter.Contains(sCheckThis))
                    {   lsPool.RemoveAt(i--);   }
                }
            }

            // When at most one line is left, every possibility is forgotten from the used set.
            // This refills only later calls: if ["A","B"] were both used, this call empties the
            // pool, clears both and returns false, and the next call can pick either.
            if (lsPool.Count <= 1)
            {
                foreach (string sDeuce in lsPossibilities)
                {   xGlobalData.xLocalRoguelikeData.hsUsedTrunkBanter.Remove(sDeuce);   }
            }

            if (lsPool.Count == 0)
            {   return false;   }

            // RandomizeList shuffles with RandomInVisual and the first element is taken.
            string sChoice = Utility.RandomizeList(lsPool, CAS.RandomInVisual)[0];
            _RogueLike_TrunkChat_ShowBubble(sChoice, iDelayFor, iDisplayTime);
            // Used-line and concept-age records are kept only for lists of two or more, so a
            // single-line list never enters the concept dictionary here.
            if (lsPossibilities.Count > 1)
            {
                xGlobalData.xLocalRoguelikeData.hsUsedTrunkBanter.Add(sChoice);
                // Resets the concept's age to 0. CheckConceptAge compares this value against the
                // minimum age.
                xGlobalData.xLocalRoguelikeData.dsiLatestTrunkBanterConcepts[sTrunkChatConcept] = new Utility.CInt(0);
            }
            if(bTriggerGlobalCooldown)
            {
                xGlobalData.xLocalRoguelikeData.liLatestTrunkBanterTimePoints.Add(xStateMaster.iInGameFrameUpdates);
                // The list keeps at most the 7 latest timepoints by dropping the oldest, which
                // caps the weight above at 1 + 7 × 2 = 15.
                if (xGlobalData.xLocalRoguelikeData.liLatestTrunkBanterTimePoints.Count > 7)
                {   xGlobalData.xLocalRoguelikeData.liLatestTrunkBanterTimePoints.RemoveAt(0);   }
            }
            return true;
        }

        /// <summary>
        /// The bubble uses the Trunk tile set and is attached to the local player's transform.
        /// iDisplayTimeOverride is passed through unchanged, including the default of -1.
        /// </summary>
        public void _RogueLike_TrunkChat_ShowBubble(string sChoice, int iDelayFor = 0, int iDisplayTimeOverride = -1)
        {
            ChatbubbleRendercomponent.ChatTileSet tSet = ChatbubbleRendercomponent.ChatTileSet.Trunk;
            int iLingering = iDisplayTimeOverride;
            Watchers.ArbitraryChatBubble nArb = new ArbitraryChatBubble(Microsoft.Xna.Framework.Vector2.Zero, sChoice, true, 120, iLingering, false, false, tSet, "DialogueSnippets");
            nArb.xAttachToThis = xLocalPlayer.xEntity.xTransform;
            _EntityMaster_AddWatcher(nArb, true);
            // Alpha, the (9, 6) render offset and the delay are applied only when registering the
            // watcher did not flag the bubble for destruction.
            if (!nArb.bToBeDestroyed)
            {
                nArb.fAlpha = 0.85f;
                nArb.xChatRC.fAlpha = 0.85f;
                nArb.xChatRC.v2OffsetRenderPos += new Microsoft.Xna.Framework.Vector2(9, 6);
                nArb.DelayFor(iDelayFor);
            }
        }

        /// <summary>
        /// An absent concept passes. A present concept passes only when its age has reached the
        /// minimum, and passing removes its entry; so value 5 with minimum 5 passes, and value 3
        /// with minimum 5 returns false.
        /// </summary>
        public bool _RogueLike_TrunkChat_CheckConceptAge(string sConcept, int iMinimumAgeBeforeConceptRepeat)
        {
            if (xGlobalData.xLocalRoguelikeData.dsiLatestTrunkBanterConcepts.ContainsKey(sConcept))
            {
                if (xGlobalData.xLocalRoguelikeData.dsiLatestTrunkBanterConcepts[sConcept].value >= iMinimumAgeBeforeConceptRepeat)
                {
                    xGlobalData.xLocalRoguelikeData.dsiLatestTrunkBanterConcepts.Remove(sConcept);
                }
                else { return false; }
            }
            return true;
        }

        /// <summary>
        /// Checks belts from white to red and returns the first one not yet acquired whose
        /// requirement is met; otherwise it returns Null. White needs the Identification challenge.
        /// The others need 5, 9, 13, 17, 21 and 25 completed challenges. For example, 10 completed
        /// with white and yellow owned gives blue. An unearned white does not block later belts.
        /// </summary>
        public ItemCodex.ItemTypes _RogueLike_CheckDojoBeltReward()
        {
            ItemCodex.ItemTypes iTReward = ItemCodex.ItemTypes.Null;
            int iSteps = 4;
            if (!CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_DojoHeadbelt_White) && CAS.LocalRogueLikeData.henDojoChallengesCompleted.Contains(Bagmen.ArcadiaDojoBagman.DojoChallenge.Identification))
            { iTReward = ItemCodex.ItemTypes._Hat_DojoHeadbelt_White; }
            else if (!CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_DojoHeadbelt_Yellow) && CAS.LocalRogueLikeData.henDojoChallengesCompleted.Count >= 1+ iSteps)
            { iTReward = ItemCodex.ItemTypes._Hat_DojoHeadbelt_Yellow; }
            else if (!CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_DojoHeadbelt_Blue) && CAS.LocalRogueLikeData.henDojoChallengesCompleted.Count >= 1 + iSteps*2)
            { iTReward = ItemCodex.ItemTypes._Hat_DojoHeadbelt_Blue; }
            else if (!CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_DojoHeadbelt_Purple) && CAS.LocalRogueLikeData.henDojoChallengesCompleted.Count >= 1 + iSteps*3)
            { iTReward = ItemCodex.ItemTypes._Hat_DojoHeadbelt_Purple; }
            else if (!CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_DojoHeadbelt_Brown) && CAS.LocalRogueLikeData.henDojoChallengesCompleted.Count >= 1 + iSteps*4)
            { iTReward = ItemCodex.ItemTypes._Hat_DojoHeadbelt_Brown; }
            else if (!CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_DojoHeadbelt_Black) && CAS.LocalRogueLikeData.henDojoChallengesCompleted.Count >= 1 + iSteps*5)
            { iTReward = ItemCodex.ItemTypes._Hat_DojoHeadbelt_Black; }
            else if (!CAS.LocalRogueLikeData.lenAquiredTransferrableItems.Contains(ItemCodex.ItemTypes._Hat_DojoHeadbelt_Red) && CAS.LocalRogueLikeData.henDojoChallengesCompleted.Count >= 1 + iSteps*6)
            { iTReward = ItemCodex.ItemTypes._Hat_DojoHeadbelt_Red; }

            return iTReward;
        }

        public void NewCatalystLevel(byte byNew)
        {
            // Without an ArcadiaBagman the method returns before changing the count, the
            // difficulty or anything sent over the network.
            ArcadiaBagman arste = this._EntityMaster_GetBagmanOfType<ArcadiaBagman>();
            if(arste == null)   {   return; }

            // Read before the store further down, because the animation branch depends on the
            // previous count.
            byte byOld = CAS.WorldRogueLikeData.byCatalystsEquipped;

            // Exactly one catalyst animation is switched per call, chosen by the new count and,
            // for 2 and 1, the old one. A jump from 3 to 1 switches catalyst one to animation 1
            // and leaves catalyst three as it was.
            if (byNew == 3)
            {
                arste.xCatalystThree.xRenderComponent.AsAnimated().SwitchAnimation(1);
            }
            else if (byNew == 2)
            {
                if (byOld == 3)
                { arste.xCatalystThree.xRenderComponent.AsAnimated().SwitchAnimation(3); }
                else
                { arste.xCatalystTwo.xRenderComponent.AsAnimated().SwitchAnimation(1); }
            }
            else if (byNew == 1)
            {
                if (byOld == 2)
                { arste.xCatalystTwo.xRenderComponent.AsAnimated().SwitchAnimation(3); }
                else
                { arste.xCatalystOne.xRenderComponent.AsAnimated().SwitchAnimation(1); }
            }
            else
            {
                arste.xCatalystOne.xRenderComponent.AsAnimated().SwitchAnimation(3);
            }
            CAS.WorldRogueLikeData.byCatalystsEquipped = byNew;
            // Maps the count to base difficulty: 0 gives 0, 3 gives 3, and 1, 2 or any other value
            // gives 1.
            if (CAS.WorldRogueLikeData.byCatalystsEquipped == 0)
            {
                GameSessionData.iBaseDifficulty = 0;
            }
            else if (CAS.WorldRogueLikeData.byCatalystsEquipped == 3)
            {
                GameSessionData.iBaseDifficulty = 3;
            }
            else
            {
                GameSessionData.iBaseDifficulty = 1;
            }

            // Called only after both the catalyst count and the base difficulty have been updated.
            this._RogueLike_ChangeScoreMultiplier();

            // Only the server sends the new count, as a reliable ordered synch-critical message.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Server)
            {
                OutMessage msg = Program.game._Network_CreateMessage(NetworkMessageType._SynchCritical, false);
                msg.Write((byte)SynchCriticalMessageType.World_RogueLike_SetCatalysts);
                msg.Write(byNew);
                Program.game._Network_SendMessage(msg, SequenceChannel.RandomAndUncommon_12, NetDeliveryMethod.ReliableOrdered);
            }
        }
    }
}

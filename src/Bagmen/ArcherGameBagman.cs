/*
 * Runs the Robin Hood bow minigame: it spawns moving targets on a timer, scores hits with a
 * growing combo multiplier, and lends the local player 15 arrows for the length of a round. The
 * server, or a game with no network role, drives the target timer, the combo timeout and the
 * target spawning. It mirrors each change to the other side as an InsBowIns instruction, and
 * OnInstruction replays those instructions on the receiving side. StartGame saves the player's
 * real arrow count. ExitGame, the EndGame instruction and OnZoneOut put it back. OnAdd must run
 * before Update, because Update calls the render component that OnAdd creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen
{
    /// <summary> The brain of the Robin Hood bow minigame.</summary>
    public class ArcherGameBagman : Bagman
    {
        /// <summary>
        /// Targets spawned in the current round. ExitGame marks them immortal before clearing the
        /// list, while the EndGame instruction only clears it.
        /// </summary>
        public List<DE_BowgameTarget> lxActiveTargets = new List<DE_BowgameTarget>();
        RC_BowGame xRC;
        /// <summary>
        /// Countdown of intro updates. Update plays a menu cue on every fifth value and sets
        /// bGameStartedSinceZonein when it reaches 0.
        /// </summary>
        public int iStartAppear = 76;
        public bool bGameStartedSinceZonein;
        public bool bGameActive;
        public int iArrowsLeft;
        /// <summary>
        /// Advances by 2 per server update. It paces target spawns and, once the arrows run out,
        /// the delay before the round ends.
        /// </summary>
        int iCounter;
        public int iCurrentCombo = 0;
        public int iCurrentScore = 0;
        /// <summary>
        /// Arrow count the player held before StartGame replaced it with 15. It is written back to
        /// the inventory when the round ends or the zone is left.
        /// </summary>
        public int iTrueLocalArrowAmount = 0;
        /// <summary>
        /// Number of updates a combo survives without a new hit before it is dropped.
        /// </summary>
        const int iComboRefreshTime = 180;
        public int iComboRefresh = 0;
        public Random rand = new Random();
        /// <summary>
        /// Tier of the last spawned target. The fourth spawn slot in each cycle always overrides it
        /// with 2.
        /// </summary>
        int iLastTier = 0;
        /// <summary>
        /// Score thresholds that choose Robin's closing line. For example, 7500 is below
        /// iGreatScore and at least iBetterScore, so it picks a BetterScore dialogue.
        /// </summary>
        const int iGoodScore = 3000;
        const int iBetterScore = 6000;
        const int iGreatScore = 10000;
        /// <summary>
        /// Set by HitTarget on every seventh combo hit. CreateTarget then turns the next target
        /// into tier 3 and clears the flag.
        /// </summary>
        bool bNextIsBee = false;
        /// <summary>
        /// Counts down from 20 after each hit, one step per update.
        /// </summary>
        public int iComboShakeBake = 0;

        /// <summary>
        /// Instruction IDs go over the network as a byte cast of this enum, numbered 0 to 7 in
        /// declaration order. Reordering the members changes what each side reads.
        /// </summary>
        public enum InsBowIns : byte
        {
            StartGame,
            WantToStart,
            CreateTarget,
            UpdateScore,
            RemoveCombo,
            RemoveArrow,
            TargetHit,
            EndGame
        }

        public void StartGame()
        {
            // Restarting the intro countdown makes bGameStartedSinceZonein flip again after 76
            // updates.
            iStartAppear = 76;

            bGameActive = true;
            iArrowsLeft = 15;
            // Only the server forwards the start. Clients reach this method through the
            // instruction handler or through WantToStart.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction((byte)InsBowIns.StartGame);

            iCounter = 0;
            iCurrentCombo = 0;
            iCurrentScore = 0;
            iComboRefresh = 0;
            iComboShakeBake = 0;
            // Saves the real arrow count before the next line overwrites it with the round's 15
            // arrows.
            iTrueLocalArrowAmount = Program.GetTheGame().xLocalPlayer.xInventory.GetAmount(SoG.ItemCodex.ItemTypes._Bow_Arrows);
            Program.GetTheGame().xLocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._Bow_Arrows, iArrowsLeft);

            bNextIsBee = false;
        }

        public void RemoveArrow()
        {
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction((byte)InsBowIns.RemoveArrow);

            // When the last arrow is used, iCounter restarts from 0, so Update ends the round once
            // iCounter reaches 300, which is 150 server updates later.
            iArrowsLeft -= 1;
            if (iArrowsLeft == 0)
                iCounter = 0;
        }

        public void ExitGame()
        {
            Program.GetTheGame().xLocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._Bow_Arrows, iTrueLocalArrowAmount);

            // The targets are marked immortal before the list is cleared, so targets still in the
            // world no longer go through the hit path.
            for (int i = 0; i < lxActiveTargets.Count; i++)
                lxActiveTargets[i].bImmortal = true;

            iComboRefresh = 0;
            lxActiveTargets.Clear();

            bGameActive = false;

            SendNetworkInstruction((byte)InsBowIns.EndGame);

            // Robin's verdict is shown only when the local player's position lies inside a 640 by
            // 360 rectangle whose left edge sits at x = iGoodScore, which is 3000.
            if (new Rectangle(iGoodScore, 0, 640, 360).Contains(SoG.Utility.Vector2ToPoint(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
            {

                if (iCurrentScore < iGoodScore)
                    Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_BadScore", false, "");
                else if (iCurrentScore < iBetterScore)
                    Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_GoodScore", false, "");
                else if (iCurrentScore < iGreatScore)
                {
                    // In the two upper score bands, owning the quiver key item selects a different
                    // line.
                    if (Program.GetTheGame().xLocalPlayer.xInventory.denxInventory.ContainsKey(SoG.ItemCodex.ItemTypes._KeyItem_Quiver))
                        Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_BetterScore2", false, "");
                    else
                        Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_BetterScore", false, "");
                }
                else
                {
                    if (Program.GetTheGame().xLocalPlayer.xInventory.denxInventory.ContainsKey(SoG.ItemCodex.ItemTypes._KeyItem_Quiver))
                        Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_GreatScore3", false, "");
                    else
                        Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_GreatScore", false, "");
                }
            }
        }

        public void ResetCombo()
        {
            iCurrentCombo = 0;
        }

        public override void OnAdd()
        {
            // Update calls xRC every frame, so this must run before the first Update.
            xRC = new RC_BowGame(this);
            Program.GetTheGame().xRenderMaster.RegisterBelowSorted(xRC);
        }

        public override void OnInstruction(byte byInstructionID, params float[] afParams)
        {
            InsBowIns byIns = (InsBowIns)(byInstructionID);

            // StartGame and WantToStart both call StartGame. On a server receiving WantToStart,
            // StartGame then broadcasts StartGame to the clients.
            if (byIns == InsBowIns.StartGame)
                StartGame();
            else if (byIns == InsBowIns.WantToStart)
                StartGame();
            else if (byIns == InsBowIns.CreateTarget)
            {
                int iTargetTier = (int)afParams[0];
                // The second parameter is the server's entity ID, so the client's copy of the
                // target gets the same ID.
                CreateTarget(iTargetTier, (int)afParams[1]);

            }
            else if (byIns == InsBowIns.UpdateScore)
                iCurrentScore = (int)afParams[0];
            else if (byIns == InsBowIns.RemoveCombo)
            {
                // Subtracts the amount the sender had, rather than zeroing, which matches the
                // sender's reset to 0 in DropCombo.
                iCurrentCombo -= (int)afParams[0];
            }
            else if (byIns == InsBowIns.RemoveArrow)
                iArrowsLeft -= 1;
            else if (byIns == InsBowIns.TargetHit)
            {
                // Mirrors the combo bookkeeping of HitTarget without adding score. The score
                // arrives separately through UpdateScore.
                iCurrentCombo += 1;
                iComboRefresh = iComboRefreshTime;
                iComboShakeBake = 20;
            }
            else if (byIns == InsBowIns.EndGame)
            {
                // A second EndGame for an inactive round is ignored, so the arrows are not
                // restored twice and the dialogue does not repeat.
                if (!bGameActive)
                    return;

                iComboRefresh = 0;
                lxActiveTargets.Clear();
                bGameActive = false;
                Program.GetTheGame().xLocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._Bow_Arrows, iTrueLocalArrowAmount);

                if (new Rectangle(iGoodScore, 0, 640, 360).Contains(SoG.Utility.Vector2ToPoint(SoG.CAS.LocalPlayer.xEntity.xTransform.v2Pos)))
                {
                    if (iCurrentScore < iGoodScore)
                        Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_BadScore", false, "");
                    else if (iCurrentScore < iBetterScore)
                        Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_GoodScore", false, "");
                    else if (iCurrentScore < iGreatScore)
                    {
                        if (Program.GetTheGame().xLocalPlayer.xInventory.denxInventory.ContainsKey(SoG.ItemCodex.ItemTypes._KeyItem_Quiver))
                            Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_BetterScore2", false, "");
                        else
                            Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_BetterScore", false, "");
                    }
                    else
                    {
                        if (Program.GetTheGame().xLocalPlayer.xInventory.denxInventory.ContainsKey(SoG.ItemCodex.ItemTypes._KeyItem_Quiver))
                            Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_GreatScore3", false, "");
                        else
                            Program.GetTheGame()._Dialogue_EnterWorldDialogue("Robin_GreatScore", false, "");
                    }
                }
            }
        }

        public void DropCombo()
        {
            // Sends the whole current combo so that receivers subtract the same amount.
            SendNetworkInstruction((byte)InsBowIns.RemoveCombo, iCurrentCombo);
            iCurrentCombo = 0;
        }

        public override void Update()
        {
            // Advances the render component before any game logic, even when no round is active.
            xRC.Update();

            if (iComboRefresh > 0)
            {
                iComboRefresh -= 1;
                // Only non-clients drop the combo when the 180-update window expires. Clients wait
                // for the RemoveCombo instruction.
                if (iComboRefresh == 0 && SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client)
                    DropCombo();
            }
            if (iComboShakeBake > 0)
                iComboShakeBake -= 1;

            if (iStartAppear > 0)
            {
                if (iStartAppear % 5 == 0)
                    Program.GetTheGame().xSoundSystem.PlayCue("Menu_Move", new Vector2(3194 + iStartAppear, 150));
                iStartAppear -= 1;
                if (iStartAppear == 0)
                {
                    bGameStartedSinceZonein = true;
                }
            }

            // Clients stop here. Target spawning and ending the round are driven by the server and
            // mirrored to clients.
            if (!bGameActive || Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                return;

            iCounter += 2;

            if (iArrowsLeft > 0)
            {
                // With iCounter stepping by 2, these four tests fire at counter values 80, 160,
                // 240 and 320 of each 320 cycle, which is one target every 40 updates. For
                // example, at iCounter = 80 only the fourth test holds, because (80 + 240) % 320
                // == 0, so the first spawn of each cycle is tier 2. The spawns at 160, 240 and 320
                // pick tiers 0 to 2 at random.
                if ((iCounter + 80) % 320 == 0)
                {
                    iLastTier = rand.Next(3);
                    CreateTarget(iLastTier);
                }
                else if ((iCounter + 320 - 160) % 320 == 0)
                {
                    iLastTier = rand.Next(3);
                    CreateTarget(iLastTier);
                }
                else if ((iCounter + 320 - 320) % 320 == 0)
                {
                    iLastTier = rand.Next(3);
                    CreateTarget(iLastTier);
                }
                else if ((iCounter + 320 - 80) % 320 == 0)
                {
                    // A random number is drawn and discarded, and this slot then always spawns
                    // tier 2.
                    rand.Next(3);
                    if (iLastTier != 2)
                        iLastTier = 2;
                    CreateTarget(iLastTier);
                }
            }
            else if (iCounter >= 300)
                ExitGame();

        }

        public int HitTarget(int iTier)
        {
            int scoreGain = 0;

            // Gain is the tier's base value scaled by 25% per combo hit already held. For example,
            // a tier-2 hit with combo 4 gives 300 × 2.0 = 600 points, and the combo becomes 5.
            scoreGain = (iTier + 1) * 100;
            scoreGain = (int)(scoreGain * (1f + (iCurrentCombo * 0.25f)));
            iCurrentScore += scoreGain;
            iCurrentCombo += 1;
            iComboRefresh = iComboRefreshTime;
            iComboShakeBake = 20;
            // Tested after the increment, so the 7th, 14th and later hits each queue a tier-3
            // target.
            if (iCurrentCombo % 7 == 0)
                bNextIsBee = true;

            SoG.NPC xRobin = Program.GetTheGame()._NPC_FindByType(SoG.NPCCodex.NPCTypes.Fields_RobinHood);
            if (xRobin != null)
            {
                xRobin.xRenderComponent.SwitchAnimation((ushort)B_NPCAnimations.RobinHood_AlmostCry, SoG.Animation.CancelOptions.RestartIfPlaying);
            }

            // TargetHit only bumps the combo on receivers. The total score follows as an absolute
            // value, so receivers overwrite it instead of adding to it.
            SendNetworkInstruction((byte)InsBowIns.TargetHit);
            SendNetworkInstruction((byte)InsBowIns.UpdateScore, iCurrentScore);

            return scoreGain;
        }

        public void WantToStart()
        {
            // A client only asks the server to start. The server's StartGame then broadcasts
            // StartGame back.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Client)
                SendNetworkInstruction((byte)InsBowIns.WantToStart);
            else
                StartGame();
        }

        public void CreateTarget(int iTier, int iForcedID = -1)
        {
            // The bee override is applied before the server sends the instruction, so clients
            // receive tier 3 directly.
            if (bNextIsBee)
            {
                iTier = 3;
                bNextIsBee = false;
            }
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole == SoG.NetworkHelperInterface.NetworkRole.Server)
                SendNetworkInstruction((byte)InsBowIns.CreateTarget, iTier, SoG.DynamicEnvironment.iIDPool);

            int iDir = 0;
            // Y is 173 − 25 × tier. Tier 0 starts at (3194, 173) moving +1. Tier 1 starts at
            // (3450, 148) moving −1. Tier 2 starts at (3194, 123) moving +1. Tier 3 ignores the
            // formula and starts at (3450, 148) moving −1.
            Vector2 v2TargetPos = new Vector2(3194, 173 - (25 * iTier));
            if (iTier == 1)
            {
                iDir = -1;
                v2TargetPos.X = 3450;
            }
            else
            {
                iDir = 1;
                if (iTier == 3)
                {
                    v2TargetPos.X = 3450;
                    v2TargetPos.Y = 148;
                    iDir = -1;
                }
            }

            DE_BowgameTarget xTarget;
            // A forced ID of −1 means this side allocates its own ID. Any other value comes from a
            // server CreateTarget instruction.
            if (iForcedID == -1)
                xTarget = Program.GetTheGame()._EntityMaster_AddDynamicEnvironment(SoG.DynamicEnvironmentCodex.ObjectTypes._BowgameTargetShort, v2TargetPos) as DE_BowgameTarget;
            else
                xTarget = Program.GetTheGame()._EntityMaster_AddDynamicEnvironment((ushort)iForcedID, SoG.DynamicEnvironmentCodex.ObjectTypes._BowgameTargetShort, v2TargetPos) as DE_BowgameTarget;

            lxActiveTargets.Add(xTarget);
            // Passes this object to the target, along with the tier and the direction.
            xTarget.TargetSetup(iTier, iDir, this);
        }

        public override void OnZoneOut()
        {
            // Restores the real arrow count only if a round was running when the zone was left.
            if (bGameActive)
                Program.GetTheGame().xLocalPlayer.xInventory.SetItemAmount(SoG.ItemCodex.ItemTypes._Bow_Arrows, iTrueLocalArrowAmount);
        }
    }
}

/*
 * Runs a Shiidu decoration hung on a house wall. It faces the nearest player and wakes when
 * someone is within 135 units. It switches between idle variants, greets on entry, chats in timed
 * bubbles and steps through dialogue when the local player interacts. A piece hung during the
 * housing editor is marked by CreatedOutsideOfLoading, which freezes Update until
 * OnHousingGUIExited clears the mark, moves the interaction collider and starts a countdown to a
 * first-hang bubble. Dialogue progress is kept in session string flags and one story flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoG
{
    /// <summary>
    /// Represents an interactable Shiidu statue hung by housing players onto their walls.
    /// </summary>
    public class Unique_ShiiduOnPlayerWall : DynamicEnvironment
    {
        #region fields
        private int iPhase = 0;
        private int iCounter = 0;
        private int iChatBubbleCooldown;
        /// <summary>
        /// Ticks until the first-hang bubble; set to 30 only on leaving the editor after a fresh
        /// hang.
        /// </summary>
        private int iJustHangedCountdown;
        /// <summary>
        /// True from the hang-in until the editor closes. Meanwhile Update does nothing and the
        /// greet callback stays silent.
        /// </summary>
        private bool bCreatedOutsideOfLoading = false;

        public Vector2 v2ChatBubbleOffset = new Vector2(0, 0);

        public HousingItem xOwnerItem;
        public DelegateInteractionTrigger xInteractTrigger;
        #endregion

        public Unique_ShiiduOnPlayerWall()
        {
            // Bubbles are drawn at the statue position plus this offset.
            v2ChatBubbleOffset = new Vector2(10, 34);
        }

        #region game related
        public void OnHousingGUIExited()
        {
            if (bCreatedOutsideOfLoading)
            {
                iJustHangedCountdown = 30;
            }
            // The mark is cleared after the check, so only the first editor exit after a hang
            // starts the countdown. The collider mount then goes to the grid offset plus the
            // cell's x times the wall cell width, less half a floor cell width, with no y shift.
            // For example, cell 3 with wall width 16 and cell width 32 gives x offset 32.
            bCreatedOutsideOfLoading = false;
            (xInteractTrigger.colInteractCollider as BoxCollider).xMountTransform.v2Pos = xOwnerItem.xOwnerHouse.v2HousingGridOffset
                + new Vector2(xOwnerItem.pOwnerCell.X * xOwnerItem.xOwnerHouse.v2WallCellSize.X - xOwnerItem.xOwnerHouse.v2CellSize.X / 2,
                0);
        }

        public void OnInteract(PlayerView xView)
        {
            // Only the player interacting on this machine gets dialogue.
            if (CAS.LocalPlayer == xView)
            {
                // Before the story flag, the first Add that returns true picks the line, so talks
                // play 01, 02 and 03 in turn, and the third sets the flag. If all three markers
                // exist without the flag, nothing plays.
                if (!CAS.Flags.Contains(FlagCodex.FlagID._Housing_TalkToShiiduOnWall))
                {
                    if (Program.game.xGameSessionData.hsActiveStringFlags.Add("shdp1"))
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Housing_Shiidu01");
                    }
                    else if (Program.game.xGameSessionData.hsActiveStringFlags.Add("shdp2"))
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Housing_Shiidu02");
                    }
                    else if (Program.game.xGameSessionData.hsActiveStringFlags.Add("shdp3"))
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Housing_Shiidu03");
                        CAS.Flags.Add(FlagCodex.FlagID._Housing_TalkToShiiduOnWall);
                    }
                }
                else
                {
                    if (Program.game.xGameSessionData.hsActiveStringFlags.Add("shdb1"))
                    {
                        if (CAS.Flags.Contains(FlagCodex.FlagID._HousingUnlock_Behemoth))
                            Program.game._Dialogue_EnterWorldDialogue("Housing_Shiidu04PostMundi");
                        else
                            Program.game._Dialogue_EnterWorldDialogue("Housing_Shiidu04");
                    }
                    else if (Program.game.xGameSessionData.hsActiveStringFlags.Add("shdb2"))
                    {
                        Program.game._Dialogue_EnterWorldDialogue("Housing_Shiidu05");
                    }
                    else
                    {
                        Program.game.xGameSessionData.hsActiveStringFlags.Remove("shdb1");
                        Program.game.xGameSessionData.hsActiveStringFlags.Remove("shdb2");
                        Program.game._Dialogue_EnterWorldDialogue("Housing_Shiidu06");
                    }
                }
            }
        }
        /// <summary>
        /// Plays the hang-in and holds off Update and the greeting until OnHousingGUIExited.
        /// </summary>
        public void CreatedOutsideOfLoading()
        {
            bCreatedOutsideOfLoading = true;
            xRenderComponent.SwitchAnimation(DynEnvUAni._Unique_Housing_HangedShiidu.HangIn); //Hang in.
        }

        /// <summary>
        /// Animation callback.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
            if (xIns.xEvent.afAlterableValues[0] == 0) //fix the look depending on the nearest player
            {
                RefreshLook(true);
            }
            else if (xIns.xEvent.afAlterableValues[0] == 3) //greet them
            {
                // Silent for a fresh hang. The house owner gets ReturnHome01 to 03, since Next(3)
                // + 1 gives 1..3, and anyone else gets the visitor line.
                if(bCreatedOutsideOfLoading)
                {
                    //never mind
                }
                else if(xOwnerItem.xOwnerHouse.xHouseBagman.byOwner == CAS.LocalPlayer.xEntity.byPlayerNumberOnServer)
                {
                    int iChatNumber = (CAS.RandomInVisual.Next(3) + 1);
                    Program.game._EntityMaster_AddWatcher(
                    new Watchers.ArbitraryChatBubble(xTransform.v2Pos + v2ChatBubbleOffset,
                    "Housing_ShiiduChatBubble_ReturnHome0" + iChatNumber,
                    true, 150, 240, false, true));
                }
                else
                {
                    Program.game._EntityMaster_AddWatcher(
                    new Watchers.ArbitraryChatBubble(xTransform.v2Pos + v2ChatBubbleOffset,
                    "Housing_ShiiduChatBubble_VisitorEntered01",
                    true, 150, 240, false, true));
                }
            }
        }


        /// <summary>
        /// Recalculates direction, and changes animation.
        /// </summary>
        /// <param name="bRestart">If true, will restart animation from start.</param>
        public void RefreshLook(bool bRestart = false)
        {
            float fDist = 10000;
            PlayerView xBestPlayer = null;
            foreach (PlayerView xView in Program.game.dixPlayers.Values)
            {
                float fNewDist = Vector2.Distance(xTransform.v2Pos, xView.xEntity.xTransform.v2Pos);
                if (fNewDist < fDist)
                {
                    fDist = fNewDist;
                    xBestPlayer = xView;
                }
            }

            if (xBestPlayer != null)
            {
                ushort iNewAnim = 0;
                Vector2 v2Direction = Utility.Normalize(xBestPlayer.xEntity.xTransform.v2Pos - this.xTransform.v2Pos);
                fDist = 10000;
                // As in the glass shell, test angles 0, π/4, 3π/4 and π pick animations 10 to 40.
                // The non-restart path keeps odd variants and the current tick.
                for (int i = 0; i < 4; i++)
                {
                    Vector2 vTestDir = new Vector2(1, 0);
                    vTestDir = Utility.RotateDirectionVector(vTestDir, MathHelper.PiOver4 * i); //the four cardinals
                    if (i > 1)
                        vTestDir = Utility.RotateDirectionVector(vTestDir, MathHelper.PiOver4);

                    float fNewDist = Vector2.Distance(vTestDir, v2Direction);
                    if (fNewDist < fDist)
                    {
                        fDist = fNewDist;
                        iNewAnim = (ushort)(10 + ((i) * 10));
                    }
                }

                if (bRestart) //Frame recalc
                    xRenderComponent.SwitchAnimation(iNewAnim);
                else
                {
                    float fFrame = xRenderComponent.fPassedTicks;
                    ushort iActualAnim = xRenderComponent.iActiveAnimation % 2 == 1 ? (ushort)(iNewAnim + 1) : iNewAnim;
                    xRenderComponent.SwitchAnimation(iActualAnim);
                    xRenderComponent.fPassedTicks = fFrame - 1;
                    xRenderComponent.Update();
                }
            }
        }
        #endregion


        public override void OnNetworkInstruction(params float[] p_af)
        {
            if (p_af[0] < 3)
            {
                iPhase = (int)p_af[0];
            }
            
        }

        /// <summary>
        /// Updates the DynamicEnvironment.
        /// </summary>
        public override void Update()
        {
            if (bCreatedOutsideOfLoading)
                return;

            if (iJustHangedCountdown > 0)
            {
                // The pre-decrement shows the bubble on the tick the count reaches 0, 30 Update
                // calls after the editor closed.
                if (--iJustHangedCountdown == 0)
                {
                    Program.game._EntityMaster_AddWatcher(
                    new Watchers.ArbitraryChatBubble(xTransform.v2Pos + v2ChatBubbleOffset,
                    "Housing_ShiiduChatBubble_FirstHang01",
                    true, 150, 240, false, true));
                }
            }

            // The top of the facing range is the glass shell's IntactPhase2_AwakeSleep value.
            if (Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 10,
                             DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.IntactPhase2_AwakeSleep))
                RefreshLook(false);

            iCounter++;
            // From tick 90, while still in animation 0, the statue wakes only once a player is
            // within 135 units.
            if (iCounter >= 90 && xRenderComponent.iActiveAnimation == 0)
            {
                float fDist = 135;
                PlayerView xBestPlayer = null;
                foreach (PlayerView xView in Program.game.dixPlayers.Values)
                {
                    float fNewDist = Vector2.Distance(xTransform.v2Pos, xView.xEntity.xTransform.v2Pos);
                    if (fNewDist < fDist)
                    {
                        fDist = fNewDist;
                        xBestPlayer = xView;
                    }
                }

                if (xBestPlayer != null)
                {
                    xRenderComponent.SwitchAnimation(DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.Intact_Awake);
                }
            }
            if (iCounter > 180)
            {
                // Even facing animations switch to their odd partners at these three points of
                // each 250-tick cycle.
                if (iCounter % 250 == 10 || iCounter % 250 == 60 || iCounter % 250 == 150)
                {
                    if (Utility.IsWithinRange(xRenderComponent.iActiveAnimation, 10,
                     DynEnvUAni._Unique_TaiMing_Zone03_ShiiduMonter.IntactPhase2_AwakeSleep) &&
                     xRenderComponent.iActiveAnimation % 2 == 0)
                    {
                        xRenderComponent.SwitchAnimation((ushort)(xRenderComponent.iActiveAnimation + 1));
                    }
                }

                // A chat can be scheduled every 600 ticks.
                if (iCounter % 600 == 0)
                {
                    //Chat bubble scheduling. 
                    //Don't chat when anyone's in dialogue or the local player is fully invisible
                    if (iChatBubbleCooldown <= 0 && !Program.game.xDialogueSystem.bInDialogue &&
                       CAS.LocalPlayer.xEntity.xRenderComponent.fAlpha > 0f)
                    {
                        //Sets the next cooldown based on actual frame count and max is 20seconds if no one's looking.
                        iChatBubbleCooldown = iCounter / 4;
                        // The cooldown is iCounter / 4, capped at 1200. At tick 3000 it is 750,
                        // and still 150 at the 3600 check, so that slot is skipped and the next
                        // chance is 4200.
                        if (iChatBubbleCooldown > 60 * 20)
                            iChatBubbleCooldown = 60 * 20;

                        //If the closer player is above monter, ignore them entirely.
                        float fDist = 135;
                        // The cooldown is already set at this point, even when no player qualifies
                        // below.
                        PlayerView xBestPlayer = null;
                        foreach (PlayerView xView in Program.game.dixPlayers.Values)
                        {
                            float fNewDist = Vector2.Distance(xTransform.v2Pos, xView.xEntity.xTransform.v2Pos);
                            if (fNewDist < fDist && xView.xEntity.xTransform.v2Pos.Y > xTransform.v2Pos.Y)
                            {
                                fDist = fNewDist;
                                xBestPlayer = xView;
                            }
                        }

                        //If there is indeed a player... chat
                        if (xBestPlayer != null)
                        {
                            // Next(9) + 1 picks one of Chat01 to Chat09.
                            int iChatNumber = (CAS.RandomInVisual.Next(9) + 1);
                            Program.game._EntityMaster_AddWatcher(
                            new Watchers.ArbitraryChatBubble(xTransform.v2Pos + v2ChatBubbleOffset,
                            "Housing_ShiiduChatBubble_Chat0" + iChatNumber,
                            true, 150, 240, false, true));
                        }
                    }
                }

                // The cooldown counts down only after tick 180, inside the same block as the
                // schedule.
                if (iChatBubbleCooldown > 0)
                {
                    iChatBubbleCooldown--;
                }
            }

        }

        /// <summary>
        /// Called when the entity gets removed from the level.
        /// </summary>
        public override void OnDestroy()
        {
            // The interaction trigger is a separate object, so it is marked for removal along with
            // the statue.
            xInteractTrigger.bToBeDestroyed = true;
        }
    }
}

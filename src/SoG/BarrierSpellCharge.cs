/*
 * Runs the charged barrier support spell: while charging it holds a pose and shows an effect, and
 * on casting it shields a player with an amount scaled from that player's max HP. With more than
 * one player, the local caster has a target menu open and picks a target by pressing a direction.
 * Update maps that direction to a player number, predicts the EP spent, sends the choice to the
 * server and calls CastBuff. On the server, RequestFromClient resolves the chosen player and runs
 * CastBuff itself, where EP is removed and a barrier instance is spawned or refreshed. Release
 * ends the charge and closes the menu through Abort, and it undoes the Utility Flow increment made
 * in CastBuff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

using static SoG.NetworkHelperInterface;

using Watchers;
using Watchers;

namespace SoG
{
    /// <summary>
    /// A spell charge that can cast its buff several times, once for each direction chosen, before
    /// Release finishes it.
    /// </summary>
    public class BarrierSpellCharge : SpellCharge
    {
        /// <summary>
        /// Strength of the white flash shader while in cast, lowered by 0.05 each Update until it
        /// reaches zero.
        /// </summary>
        public float fFlashGrade;
        public int iFlashDir = 1;

        /// <summary>
        /// Detach compares the owner's render colour with this value to decide whether to reset it
        /// to white.
        /// </summary>
        public Color cFlashCol = Color.PaleGoldenrod;

        /// <summary>
        /// Created in Enter only for the local owner when more than one player is present, so it
        /// stays null in single player and for remote owners.
        /// </summary>
        private Watchers.PlayerSpellTargetMenuWatcher xTargetMenu;

        /// <summary>
        /// Directions held when the charge began (0 up, 1 right, 2 down, 3 left). They are ignored
        /// for target picking until released or until iCounter reaches 25, so a held movement key
        /// does not pick a target at once.
        /// </summary>
        public List<byte> lbyInitialMoveDirs = new List<byte>();

        /// <summary>
        /// Player who receives the barrier. In single player it is set to the owner in Enter, and
        /// it is cleared on a NotCasted request.
        /// </summary>
        public PlayerView xTarget;

        public int iNetworkCounter;
        /// <summary>
        /// Client-side prediction of EP already committed to casts the server has not yet charged,
        /// used to block casts the caster cannot afford.
        /// </summary>
        public int iExpectedEPLoss;
        /// <summary>
        /// EP value, minus the prediction, recorded just before the last prediction was added. A
        /// real EP drop below it shows the server charge has arrived.
        /// </summary>
        public int iEPAtLastExpect;

        public BarrierSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Only index 0 has a cost. CastBuff removes liSPCosts[iChargeLevel - 1], so any charge
            // level above 1 removes nothing.
            liSPCosts = new List<int> { SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BarrierEPCost), 0, 0, 0, 0 };
            enBaseSpell = SpellCodex.SpellTypes._Magic_Support_Barrier;
            this.iMaxChargeLevel = iMaxChargeLevel;

            bIsMagicSpell = true;

            // The facing stays fixed during the charge, and the 520 and 904 animations are chosen
            // from byAnimationDirection.
            bChangeDirectionAllowed = false;

            OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// Server-side handler for requests sent by the owning client's Update and Release.
        /// </summary>
        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == (byte)SpellInstructionsFromClient.TargetChosen)
            {
                // The player number arrives as a float and is cast back to a byte.
                byte byID = (byte)afParams[0];
                xTarget = Program.game._Player_GetPlayerViewByNumber(byID);

                // An unknown player number falls back to shielding the caster.
                if (xTarget == null)
                {
                    xTarget = xOwnerView;
                }

                CastBuff();
            }

            else if (byInstructionID == (byte)SpellInstructionsFromClient.NotCasted)
            { 
                // Clearing the target first makes the CastBuff reached through Release return
                // after playing the animation, without spending EP.
                xTarget = null;
                Release(); 
            }
        }

        public override void Update()
        {
            base.Update();

            if (bInCast)
            {
                // The flash fades over about 20 updates from a grade of 1, and the effect is
                // cleared on the update where it reaches zero.
                if (fFlashGrade > 0f)
                {
                    fFlashGrade -= 0.05f;

                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                    if (fFlashGrade <= 0f)
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }
            }
            else
            {
                // Animations 904 to 907 are the buff-cast poses started in CastBuff. After frame 4
                // the owner goes back to the 520+ charge pose while the menu is still open, so
                // more targets can be chosen.
                if (Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 904, 907))
                {
                    if (xOwnerView.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 4)
                    {
                        if ((xTargetMenu != null && !xTargetMenu.Closing) || xOwnerView != CAS.LocalPlayer)
                            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                    }
                }

                // 4 means no new direction was pressed this update.
                byte byMoveDir = 4;
                if (xOwnerView == CAS.LocalPlayer)
                {
                    if (xTargetMenu != null && !xTargetMenu.Closing)
                    {
                        // EP has dropped below the recorded value, so the server has charged the
                        // predicted cost and the prediction is reset.
                        if (iEPAtLastExpect > xOwnerView.xEntity.xBaseStats.iEP)
                        {
                            iExpectedEPLoss = 0;
                        }

                        // After 25 counts the held-at-start directions stop being filtered.
                        if (iCounter == 25)
                            lbyInitialMoveDirs.Clear();

                        // Releasing a direction that was held at the start makes it count again
                        // the next time it is pressed.
                        if (lbyInitialMoveDirs.Contains(0) && !xOwnerView.xEntity.xInput.bMoveUp)
                            lbyInitialMoveDirs.Remove(0);

                        if (lbyInitialMoveDirs.Contains(1) && !xOwnerView.xEntity.xInput.bMoveRight)
                            lbyInitialMoveDirs.Remove(1);

                        if (lbyInitialMoveDirs.Contains(2) && !xOwnerView.xEntity.xInput.bMoveDown)
                            lbyInitialMoveDirs.Remove(2);

                        if (lbyInitialMoveDirs.Contains(3) && !xOwnerView.xEntity.xInput.bMoveLeft)
                            lbyInitialMoveDirs.Remove(3);

                        // Only one direction is taken per update, with priority up, right, down,
                        // left.
                        if (xOwnerView.xEntity.xInput.bMoveUp &&
                            !lbyInitialMoveDirs.Contains(0))
                        {
                            byMoveDir = 0;
                        }
                        else if (xOwnerView.xEntity.xInput.bMoveRight &&
                            !lbyInitialMoveDirs.Contains(1))
                        {
                            byMoveDir = 1;
                        }
                        else if (xOwnerView.xEntity.xInput.bMoveDown &&
                            !lbyInitialMoveDirs.Contains(2))
                        {
                            byMoveDir = 2;
                        }
                        else if (xOwnerView.xEntity.xInput.bMoveLeft &&
                            !lbyInitialMoveDirs.Contains(3))
                        {
                            byMoveDir = 3;
                        }
                        
                        // Target codes: 0 to 3 are player numbers, 4 means nobody, and 5 means the
                        // player exists but their barrier cooldown is still running.
                        byte byTargetID = 4;

                        PlayerView pvCheck = null;

                        // Combine booleans with angle of movement, then decide player to target, which is dependent on their
                        // spatial position relative to the local player.

                        if (byMoveDir == 0)
                        {
                            // Up always means the caster.
                            pvCheck = CAS.LocalPlayer;
                            if (pvCheck.xEntity.iBarrierCastCooldown <= 0)
                                byTargetID = CAS.LocalPlayer.xEntity.byPlayerNumberOnServer;
                            else
                                byTargetID = 5;
                        }
                        else if (byMoveDir == 1)
                        {
                            // Right normally means player 2. Player 2 sees player 0 there instead,
                            // so pressing right as player 2 targets player 0.
                            byte byRight = 2;
                            if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 2)
                                byRight = 0;

                            pvCheck = Program.game._Player_GetPlayerViewByNumber(byRight);
                            if (pvCheck != null)
                            {
                                if (pvCheck.xEntity.iBarrierCastCooldown <= 0)
                                    byTargetID = byRight;
                                else
                                    byTargetID = 5;
                            }
                        }
                        else if (byMoveDir == 2)
                        {
                            // Down needs player 1 to exist. It targets player 1, or player 0 when
                            // the caster is player 1.
                            if (Program.game._Player_GetPlayerViewByNumber(1) != null)
                            {
                                byte byDown = 1;
                                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 1)
                                    byDown = 0;

                                pvCheck = Program.game._Player_GetPlayerViewByNumber(byDown);
                                if (pvCheck != null)
                                {
                                    if (pvCheck.xEntity.iBarrierCastCooldown <= 0)
                                        byTargetID = byDown;
                                    else
                                        byTargetID = 5;
                                }
                            }
                        }
                        else if (byMoveDir == 3)
                        {
                            // Left needs player 3 to exist. It targets player 3, or player 0 when
                            // the caster is player 3.
                            if (Program.game._Player_GetPlayerViewByNumber(3) != null)
                            {
                                byte byLeft = 3;
                                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 3)
                                    byLeft = 0;

                                pvCheck = Program.game._Player_GetPlayerViewByNumber(byLeft);
                                if (pvCheck != null)
                                {
                                    if (pvCheck.xEntity.iBarrierCastCooldown <= 0)
                                        byTargetID = byLeft;
                                    else
                                        byTargetID = 5;
                                }
                            }
                        }

                        if (byTargetID < 4)
                        {
                            bool bNotCancelled = false;

                            // A direction already chosen in the menu does nothing on later
                            // presses.
                            if (!xTargetMenu.liChosen.Contains(byMoveDir))
                            {
                                // Affordability counts EP already promised to unconfirmed casts.
                                // With 100 EP, 20 predicted and a cost of 90, 80 is below 90, so
                                // the cast is refused.
                                if (xOwnerView.xEntity.xBaseStats.iEP - iExpectedEPLoss < liSPCosts[0])
                                {
                                    // The low-EP notice is throttled by iLowEPDisplay, which must
                                    // reach 60 before it is shown again, and showing it sets it
                                    // back to 0.
                                    if (Program.game.xLocalPlayer.xGUIStuff.iLowEPDisplay >= 60)
                                    {
                                        Program.game.xLocalPlayer.xGUIStuff.iLowEPDisplay = 0;
                                        
                                        NoticeImage xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(
                                            Program.game.xLocalPlayer.xEntity.xTransform.v2Pos,
                                            RenderMaster.xLocalizedTextures.txNotice_EPTooLow, NoticeImage.ItemNoticeType.TreasureChest));

                                        xNotice.xRenderComponent.xTransform = Program.game.xLocalPlayer.xEntity.xTransform;
                                        xNotice.xRenderComponent.v2OffsetRenderPos.Y = -24;
                                        xNotice.xRenderComponent.fVirtualHeight = Program.game.xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight + 100;
                                        xNotice.fMoveSpeed = -2;
                                        xNotice.iFrameCount = 30;

                                        // A failure to play the cue is ignored so that it cannot
                                        // interrupt the update.
                                        try { Program.game.xSoundSystem.PlayInterfaceCue("NoMana"); }
                                        catch { }
                                    }
                                    // Returning keeps the charge and menu open, so the player can
                                    // try another target.
                                    return;
                                }

                                // Choose marks the direction in the menu. When it returns true,
                                // the whole charge is released below.
                                bNotCancelled = xTargetMenu.Choose(byMoveDir, true);

                                xTarget = Program.game._Player_GetPlayerViewByNumber(byTargetID, true);

                                // Tells the server the chosen player number, which
                                // RequestFromClient uses to run CastBuff there.
                                SendServerRequest((byte)SpellInstructionsFromClient.TargetChosen, SequenceChannel.Input_2, xTarget.xEntity.byPlayerNumberOnServer);

                                CastBuff();
                            }

                            if (bNotCancelled)
                            {
                                Release();
                            }
                        }
                        else if (byTargetID == 5)
                        {
                            // The chosen player is on barrier cooldown, so only the cue plays.
                            Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                        }
                    }
                }

            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);
            if (byInstructionID == (byte)SpellInstructionsFromServer.Execute)
            {
                // Release returns early when already cast or in cast, so a repeated Execute does
                // nothing.
                if (bLocalOrServer)
                    Release();
            }
            else if (byInstructionID == (byte)SpellInstructionsFromServer.Level)
            {
                // Level changes from the server are applied only to copies that are neither local
                // nor on the server, and they are not sent on again.
                if (!bLocalOrServer)
                    EnterNewLevel((int)afParams[0], false);
            }
        }

        public override void Abort()
        {
            base.Abort();

            // The menu is closed even if choices are still pending, and later menu handling in
            // Update checks Closing.
            if (xTargetMenu != null)
                xTargetMenu.Close();
        }

        public override void Detach()
        {
            base.Detach();

            // Necessary since it is integrated into the main cast animation.
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol)
            {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            if (xOwnerView == CAS.LocalPlayer)
            {
                if (CAS.NumberOfPlayers > 1)
                {
                    xTargetMenu = Program.game._EntityMaster_AddWatcher(new PlayerSpellTargetMenuWatcher()) as PlayerSpellTargetMenuWatcher;
                    xTargetMenu.enSpellType = enBaseSpell;

                    if (xOwnerView.xEntity.xInput.bMoveDown)
                        lbyInitialMoveDirs.Add(2);

                    if (xOwnerView.xEntity.xInput.bMoveLeft)
                        lbyInitialMoveDirs.Add(3);

                    if (xOwnerView.xEntity.xInput.bMoveRight)
                        lbyInitialMoveDirs.Add(1);

                    if (xOwnerView.xEntity.xInput.bMoveUp)
                        lbyInitialMoveDirs.Add(0);
                }

            }

            if (CAS.NumberOfPlayers == 1)
            {
                xTarget = xOwnerView;
            }

            // Playback speed is 1 + (1 - fChargeSpeedModifier), so a modifier of 0.8 plays the
            // charge pose at 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1 + (1 - fChargeSpeedModifier));

            // Add effect
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(
                    Vector2.Zero,
                    SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air, 
                    RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded)
                );

            // Sharing the owner's transform makes the charge effect follow the caster, and the +1
            // height draws it just above them.
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // Ensures the release work and its Utility Flow decrement happen once per charge.
            if (bCasted || bInCast)
                return;

            base.Release();

            // Without a menu there is no per-direction casting, so releasing casts once at
            // xTarget, which is the caster in single player.
            if(xTargetMenu == null)
                CastBuff();

            // Leaves the charge pose (520 to 523) for the plain facing animation, but leaves a
            // 904+ buff pose playing.
            if (Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 520, 523))
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation(xOwnerView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying); 

            SendServerRequest((byte)SpellInstructionsFromClient.NotCasted, SequenceChannel.Input_2);

            ExecuteSpellCallback();

            // Undoes the Utility Flow increment from CastBuff. CastBuff skips that increment when
            // it returns early, so the count can fall below its starting value.
            if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_UtilityFlow) > 0) // Utility Flow!
                --xOwnerView.xEntity.iUtilityFlowCount;

            Abort();
        }

        /// <summary>
        /// Intentionally empty, so animation instructions do not trigger any spell logic for this
        /// charge.
        /// </summary>
        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        }

        public void CastBuff()
        {
            // The cast pose and the cancel flags are set before the target checks, so they apply
            // even when no barrier is given.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(904 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);

            xOwnerView.xEntity.bAttackCancelable = true;
            xOwnerView.xEntity.bSpellCancelable = true;
            xOwnerView.xEntity.bFlashCancelable = true;

            if (xTarget == null)
                return;

            // Display no barrier notification if target is still on cooldown.
            if (CAS.NumberOfPlayers == 1 && xTarget.xEntity.iBarrierCastCooldown > 0)
            {
                SortedAnimated xSA = Program.game._EffectMaster_AddEffect(new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects._SpellEffects_Support_BarrierBubble, RenderMaster.SubRenderLayer.Unregistered,
                    Level.WorldRegion.NotLoaded));
                // The bubble shares the target's transform and render parent, so it stays on the
                // target while FadeOutRenderComponent fades it out.
                xSA.xRenderComponent.xTransform = xSA.xTransform = xTarget.xEntity.xTransform;
                xSA.xParentRC = xTarget.xEntity.xRenderComponent;
                xSA.fVirtualHeightMod = 2;
                xSA.xRenderComponent.cColor = Color.OrangeRed;

                if (xOwnerView == CAS.LocalPlayer)
                {
                    // The Recharging notice needs iNoShieldDelay to be at least 80, and showing it
                    // sets the delay to 40 rather than 0.
                    if (xOwnerView.xGUIStuff.iNoShieldDelay >= 80)
                    {
                        xOwnerView.xGUIStuff.iNoShieldDelay = 40;

                        NoticeImage xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(
                            xOwnerView.xEntity.xTransform.v2Pos,
                            RenderMaster.xLocalizedTextures.txNotice_Recharging, NoticeImage.ItemNoticeType.TreasureChest));

                        xNotice.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
                        xNotice.xRenderComponent.v2OffsetRenderPos.Y = -24;
                        xNotice.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 100;
                        xNotice.fMoveSpeed = -2;
                        xNotice.iFrameCount = 30;
                    }

                    Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                }

                Program.game._EntityMaster_AddWatcher(new Watchers.FadeOutRenderComponent(xSA.xRenderComponent, 50, xSA, 1, 0));
                return;
            }

            // Client prediction: with 100 EP, a predicted loss of 0 and a cost of 20,
            // iEPAtLastExpect becomes 100 and iExpectedEPLoss becomes 20, until EP drops below
            // 100.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                iEPAtLastExpect = xOwnerView.xEntity.xBaseStats.iEP - iExpectedEPLoss;
                iExpectedEPLoss += liSPCosts[0];
            }

            // EP removal and barrier creation happen only off the client, whether that is the
            // server or a local game.
            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[iChargeLevel - 1]);

                // The absorb amount is (base percentage + per-level percentage × spell level) ×
                // target max HP, truncated. With 0.1, 0.05, level 2 and 200 HP it gives 40.
                int iAmount = (int)((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierBaseAbsorbMaxHPPCT)
                    + SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BarrierAbsorbMAXHPPCTPerLevel) * iSpellLevel) * xTarget.xEntity.xBaseStats.iMaxHP);

                byte byTargetID = xTarget.xEntity.byPlayerNumberOnServer;
                int iLevel = iSpellLevel;
                int iGotYouCoveredPoints = xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_GotYouCovered);

                // Refresh current barrier instance to avoid stacking.
                if (xTarget.xEntity.xBaseStats.iBarrierHP > 0)
                {
                    // Any live barrier instance on the target is refreshed to the new amount
                    // instead of adding a second one.
                    foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                    {
                        if (xInstance is _Spells_BarrierInstance &&
                            (xInstance as _Spells_BarrierInstance).xPlayer == xTarget && !xInstance.bToBeDestroyed)
                            (xInstance as _Spells_BarrierInstance).Refresh(iAmount);
                    }
                    // This return skips the Utility Flow increment and the cost recalculation
                    // below.
                    return;
                }
                else
                {
                    _Spells_BarrierInstance hi = Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Magic_Support_Barrier,
                            xOwnerView.xEntity, xTarget.xEntity.xTransform.v2Pos, true, iAmount, byTargetID, iLevel, iGotYouCoveredPoints) as _Spells_BarrierInstance;

                    hi.iGuardAmount = iAmount;
                    hi.xPlayer = xTarget;
                    hi.iPowerLevel = iSpellLevel;
                    hi.iGotYouCoveredPoints = iGotYouCoveredPoints;

                    // Fields are filled in before Spawn so the instance starts with the final
                    // amount, target and talent points.
                    hi.Spawn();
                }
            }

            if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_UtilityFlow) > 0) // Utility Flow!
                ++xOwnerView.xEntity.iUtilityFlowCount;

            // Costs are rebuilt from the base EP cost each cast, so the cost modifier does not
            // compound. A cost of 20 with a modifier of 0.75 becomes 15, truncated toward zero.
            liSPCosts = new List<int> { SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BarrierEPCost), 0, 0, 0, 0 };
            float fCost_Mod = GetCostMod(xOwnerView);
            if (fCost_Mod != 1)
                for (int i = 0; i < liSPCosts.Count; i++) { liSPCosts[i] = (int)(liSPCosts[i] * fCost_Mod); }
        }

        public override void ExecuteSpellCallback()
        {
            // Acts only while in cast and before bCasted is set, so it runs at most once. Release
            // calls it after base.Release.
            if (!bInCast || bCasted)
                return;

            bCasted = true;

            if (CAS.NumberOfPlayers > 1)
            {
                // In multiplayer the base spell type is cleared once the charge has executed.
                enBaseSpell = SpellCodex.SpellTypes.NULL;
            }
        }

    }
}

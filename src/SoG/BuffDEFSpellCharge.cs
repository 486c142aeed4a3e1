/*
 * Charges the defence buff spell and applies it to one or more players. For a local caster in a
 * multiplayer game, Enter opens a target menu, and each frame Update reads new direction presses,
 * maps them to a player number and checks the EP it estimates is left. It then casts on that
 * player and sends the choice to the server as request 100. Solo and remote casters skip the menu
 * and cast when the charge is released. The server or a solo game spends EP and spawns or
 * refreshes the buff instance, while a client only tracks the EP it expects to lose.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;



namespace SoG
{
    public class BuffDEFSpellCharge : SpellCharge
    {
        /// <summary>
        /// Strength of the white flash while the spell is in cast; Update lowers it by 0.05 per
        /// frame, so 1.0 fades out in 20 frames and the effect is then cleared.
        /// </summary>
        public float fFlashGrade;

        /// <summary>
        /// Target selection menu, created only for the local caster when more than one player is
        /// present; while it is null, Release casts directly.
        /// </summary>
        Watchers.PlayerSpellTargetMenuWatcher xTargetMenu;
        public PlayerView xTarget;

        public int iNetworkCounter;
        /// <summary>
        /// EP the client has spent on casts the server has not yet deducted; it is subtracted from
        /// current EP when checking whether another cast is affordable.
        /// </summary>
        public int iExpectedEPLoss;
        /// <summary>
        /// Current EP minus the pending loss, recorded at the last client cast; once real EP drops
        /// below this value, the pending loss is reset to zero.
        /// </summary>
        public int iEPAtLastExpect;

        /// <summary>
        /// Tint that Detach treats as this spell's flash; if the owner is still drawn in it, Detach
        /// restores white.
        /// </summary>
        public Color cFlashCol = Color.PaleGoldenrod;

        public int iFlashDir = 1;

        /// <summary>
        /// Directions already held when the charge began (0 up, 1 right, 2 down, 3 left). They are
        /// ignored as menu choices until released or until the counter reaches 25, so a held
        /// movement key does not pick a target at once.
        /// </summary>
        public List<byte> lbyInitialMoveDirs = new List<byte>();

        public BuffDEFSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier)
            : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier) 
        {
            // Only the first slot carries an EP cost; CastBuff spends the slot for the current
            // charge level and rebuilds this list after each cast.
            liSPCosts = new List<int> { SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BuffDEF_EPCost), 0, 0, 0, 0 };

            enBaseSpell = SpellCodex.SpellTypes._Magic_Support_BuffDEF;

            this.iMaxChargeLevel = iMaxChargeLevel;
            this.bIsMagicSpell = true;

            this.bChangeDirectionAllowed = false;

            OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            base.EnterNewLevel(iLevel, bSend);
        }

        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            // Request 100 comes from a client that chose a target in its menu; the float is the
            // chosen player's server number, and an unknown number falls back to the caster.
            if (byInstructionID == 100)
            {
                byte byPlayerNumberOnServer = (byte)afParams[0];

                xTarget = Program.game._Player_GetPlayerViewByNumber(byPlayerNumberOnServer, false);
                if(xTarget == null)
                {
                    xTarget = xOwnerView;
                }

                CastBuff();
            }
            else if (byInstructionID == 101)
            {
                // Clearing the target first means the CastBuff inside Release only plays the
                // animation, because the client has already named each target through request 100.
                xTarget = null;
                Release();
            }
        }
        

        public override void Update()
        {
            base.Update();
            // While the cast runs, only the flash fade is processed; the animation and menu
            // handling below are skipped for that frame.
            if (this.bInCast)
            {
                if (fFlashGrade > 0)
                {
                    fFlashGrade -= 0.05f;
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                    if (fFlashGrade <= 0)
                    { xOwnerView.xEntity.xRenderComponent.ClearEffect(); }
                }
                return;
            }

            // Animations 904 to 907 are the cast poses set by CastBuff. After frame 4, a caster
            // whose menu is still open, or any caster not controlled on this machine, goes back to
            // the 520-based charge pose for its direction so that more targets can be chosen.
            if (Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 904, 907) && xOwnerView.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 4)
            {
                if ((xTargetMenu != null && !xTargetMenu.Closing) || this.xOwnerView != CAS.LocalPlayer)
                {
                    this.xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                }
                
            }

            //********************** Choose buff target menu code ***************
            byte dir = 4;
            // A direction of 4 means no new press this frame. Menu input is read only for the
            // local caster whose menu is open and not closing.
            if (this.xOwnerView == CAS.LocalPlayer && xTargetMenu != null && !xTargetMenu.Closing)
            {

                // Example: with EP 100 and a cost of 20, CastBuff records 100 here and a pending
                // loss of 20. Once the server's deduction brings EP to 80, 100 > 80 and the
                // estimate resets.
                if (iEPAtLastExpect > this.xOwnerView.xEntity.xBaseStats.iEP)
                {
                    iExpectedEPLoss = 0;
                }

                // After 25 ticks of the inherited counter, keys held since the charge began count
                // as fresh presses.
                if (iCounter == 25)
                {
                    lbyInitialMoveDirs.Clear();
                }

                // A released direction leaves the list, so pressing it again can select a target.
                if (lbyInitialMoveDirs.Contains(0) && !xOwnerView.xEntity.xInput.bMoveUp)
                { lbyInitialMoveDirs.Remove(0);     }
                if (lbyInitialMoveDirs.Contains(1) && !xOwnerView.xEntity.xInput.bMoveRight)
                { lbyInitialMoveDirs.Remove(1);  }
                if (lbyInitialMoveDirs.Contains(2) && !xOwnerView.xEntity.xInput.bMoveDown)
                { lbyInitialMoveDirs.Remove(2);   }
                if (lbyInitialMoveDirs.Contains(3) && !xOwnerView.xEntity.xInput.bMoveLeft)
                { lbyInitialMoveDirs.Remove(3);   }

                // Only one direction is taken per frame, checked in the order up, right, down,
                // left, and skipping any direction still held from the start.
                if (xOwnerView.xEntity.xInput.bMoveUp && !lbyInitialMoveDirs.Contains(0))
                {
                    dir = 0;
                }
                else if (xOwnerView.xEntity.xInput.bMoveRight && !lbyInitialMoveDirs.Contains(1))
                {
                    dir = 1;
                }
                else if (xOwnerView.xEntity.xInput.bMoveDown && !lbyInitialMoveDirs.Contains(2))
                {
                    dir = 2;
                }
                else if (xOwnerView.xEntity.xInput.bMoveLeft && !lbyInitialMoveDirs.Contains(3))
                {
                    dir = 3;
                }

                byte byChosenPlayerID = 4;
                //4 is no player


                if (dir == 0)
                {
                    // Up always targets the local caster.
                    byChosenPlayerID = CAS.LocalPlayer.xEntity.byPlayerNumberOnServer;
                }
                    
                if (dir == 1)
                {
                    // Right looks for player 2, down for player 1 and left for player 3. When that
                    // slot is the caster's own number, player 0 is tried instead, and a missing
                    // player leaves the choice at 4.
                    byte byPlayerNumberToCheck = 2;
                    if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 2)
                    {
                        byPlayerNumberToCheck = 0;
                    }
                    if (Program.game._Player_GetPlayerViewByNumber(byPlayerNumberToCheck, false) != null)
                    {
                        byChosenPlayerID = byPlayerNumberToCheck;
                    }
                }

                // Down and left also require their base slot (1 or 3) to exist before the swap to
                // player 0 is considered.
                if (dir == 2 && Program.game._Player_GetPlayerViewByNumber(1, false) != null)
                {
                    byte byPlayerNumberToCheck = 1;
                    if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 1)
                    {
                        byPlayerNumberToCheck = 0;
                    }
                    if (Program.game._Player_GetPlayerViewByNumber(byPlayerNumberToCheck, false) != null)
                    {
                        byChosenPlayerID = byPlayerNumberToCheck;
                    }
                }

                if (dir == 3 && Program.game._Player_GetPlayerViewByNumber(3, false) != null)
                {
                    byte byPlayerNumberToCheck = 3;
                    if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 3)
                    {
                        byPlayerNumberToCheck = 0;
                    }
                    if (Program.game._Player_GetPlayerViewByNumber(byPlayerNumberToCheck, false) != null)
                    {
                        byChosenPlayerID = byPlayerNumberToCheck;
                    }
                }

                if (byChosenPlayerID != 4)
                {
                    bool bFinished = false;
                    // A direction already used in this menu is not cast again; bFinished then
                    // stays false and nothing happens.
                    if (!xTargetMenu.liChosen.Contains(dir))
                    {
                        // The affordability test uses current EP minus EP still pending on the
                        // server, so casts awaiting deduction are already counted.
                        if (xOwnerView.xEntity.xBaseStats.iEP - iExpectedEPLoss < liSPCosts[0])
                        {
                            // The notice and sound appear only once iLowEPDisplay has reached 60,
                            // and resetting it to 0 spaces out repeats. The method returns either
                            // way, so no target is chosen.
                            if (Program.game.xLocalPlayer.xGUIStuff.iLowEPDisplay >= 60)
                            {
                                Program.game.xLocalPlayer.xGUIStuff.iLowEPDisplay = 0;
                                NoticeImage xNoticeIns =
                                    Program.game._EffectMaster_AddEffect(new NoticeImage(Program.game.xLocalPlayer.xEntity.xTransform.v2Pos,
                                        RenderMaster.xLocalizedTextures.txNotice_EPTooLow,
                                        NoticeImage.ItemNoticeType.TreasureChest));
                                // Sharing the player's transform keeps the notice over the player
                                // as it moves.
                                xNoticeIns.xRenderComponent.xTransform = Program.game.xLocalPlayer.xEntity.xTransform;
                                xNoticeIns.xRenderComponent.v2OffsetRenderPos.Y = -24;
                                xNoticeIns.xRenderComponent.fVirtualHeight = Program.game.xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight + 100;
                                xNoticeIns.fMoveSpeed = -2;
                                xNoticeIns.iFrameCount = 30;

                                // Any exception from playing the cue is ignored, so the notice
                                // still shows.
                                try { Program.game.xSoundSystem.PlayInterfaceCue("NoMana"); }
                                catch { }
                            }
                            return;
                        }
                        // Choose marks the direction as used and reports whether the menu is done.
                        // The target is then cast on locally and sent to the server as request
                        // 100.
                        bFinished = xTargetMenu.Choose(dir, true);
                        xTarget = Program.game._Player_GetPlayerViewByNumber(byChosenPlayerID, true);
                        SendServerRequest(100, SequenceChannel.Input_2, new float[] { xTarget.xEntity.byPlayerNumberOnServer });
                        CastBuff();
                    }
                    // Once the menu reports completion, the charge ends through Release.
                    if (bFinished)
                    {
                        Release();
                    }
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Instruction 1 ends the charge only where bLocalOrServer is set. Instruction 2
            // carries a new charge level for the other machines and is applied without sending it
            // again.
            if (byInstructionID == 1)
            {
                if (bLocalOrServer)
                {
                    Release();
                }
            }
            else if (byInstructionID == 2 && !bLocalOrServer)
            {
                EnterNewLevel((int)afParams[0], false);
            }
        }

        public override void Abort()
        {
            base.Abort();
            // Closing the menu here covers both Release, which calls Abort last, and aborts from
            // outside.
            if (xTargetMenu != null)
            {
                xTargetMenu.Close();
            }
        }

        public override void Detach()
        {
            base.Detach();
            // The colour is reset only if it still equals the flash tint, so other tints on the
            // owner are left as they are.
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
                // The target menu exists only for the local caster in a multiplayer game.
                // Directions held at this moment are recorded so they are not read as choices.
                if (CAS.NumberOfPlayers > 1)
                {
                    xTargetMenu = (Watchers.PlayerSpellTargetMenuWatcher)Program.game._EntityMaster_AddWatcher(new Watchers.PlayerSpellTargetMenuWatcher(), true);
                    xTargetMenu.enSpellType = enBaseSpell;
                    if (xOwnerView.xEntity.xInput.bMoveDown)
                    {
                        lbyInitialMoveDirs.Add(2);
                    }
                    if (xOwnerView.xEntity.xInput.bMoveLeft)
                    {
                        lbyInitialMoveDirs.Add(3);
                    }
                    if (xOwnerView.xEntity.xInput.bMoveRight)
                    {
                        lbyInitialMoveDirs.Add(1);
                    }
                    if (xOwnerView.xEntity.xInput.bMoveUp)
                    {
                        lbyInitialMoveDirs.Add(0);
                    }
                }
            }
            // In a solo game the caster is always the target, so Release can cast without a menu.
            if(CAS.NumberOfPlayers == 1)
            {
                xTarget = xOwnerView;
            }
            // Charge animation speed is 1 + (1 - fChargeSpeedModifier); for example, a modifier of
            // 0.8 gives 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
                (ushort)(520 + xOwnerView.xEntity.byAnimationDirection),
                Animation.CancelOptions.IgnoreIfPlaying,
                1 + (1 - fChargeSpeedModifier));
            // The charge particles follow the owner's transform one height unit above it and are
            // kept in lxAttachedEffects with the other attached effects.
            xefPowerBalls =  Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air,
                RenderMaster.SubRenderLayer.Unregistered));
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;
            lxAttachedEffects.Add(xefPowerBalls);
        }

        public override void Release()
        {
            // Release does nothing once the spell is casted or in cast.
            if (bCasted || bInCast)
            { return; }
            base.Release();

            // Without a menu (a solo game, or a caster on another machine) the buff is cast on
            // release. For a remote caster, xTarget is null after request 101, so only the
            // animation plays.
            if (xTargetMenu == null)
            {
                CastBuff();
            }

			// A caster still in one of the 520 to 523 charge poses switches to the animation
			// numbered by its direction.
			if (Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 520, 523))
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation(xOwnerView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
            }
            SendServerRequest(101, SequenceChannel.Input_2, new float[] { });
            ExecuteSpellCallback();
            // This matches the UtilityFlow increment that CastBuff makes for the same talent.
            if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_UtilityFlow) > 0)
            {
                xOwnerView.xEntity.iUtilityFlowCount--;
            }

            // Abort runs last and closes the target menu.
            Abort();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
        }

        public void CastBuff()
        {
            // The cast animation and cancel flags are set even when there is no target, so a call
            // without a target still plays the cast pose.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(904 + this.xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            this.xOwnerView.xEntity.bAttackCancelable = true;
            this.xOwnerView.xEntity.bSpellCancelable = true;
            this.xOwnerView.xEntity.bFlashCancelable = true;

            if (xTarget == null)
            { return; }

            // A client does not spend EP itself. It records its expected spend so the menu's
            // affordability test can count it before the server's deduction arrives.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                iEPAtLastExpect = xOwnerView.xEntity.xBaseStats.iEP - iExpectedEPLoss;
                iExpectedEPLoss += liSPCosts[0];
            }

            if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client)
            {
                // Duration is seconds times 60, truncated. For example, a 10 second base plus
                // talent level 2 at 5 extra seconds gives (10 + 10) * 60 = 1200, which the badge
                // doubles to 2400.
                int iDuration = (int)((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_DurationInSeconds) +
                    xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_GotYouCovered) * 
                    SpellVariable.Get(SpellVariable.Handle.Talent_GotYouCovered_ExtraTimeInSeconds)) * 60);

                if (xTarget.xEquipment.HasBadge(PinCodex.PinType.SupportBuffsHasDoubledDuration))
                {
                    iDuration *= 2;
                }

                // EP is taken from the slot for the current charge level; only slot 0 holds a
                // cost, so level 1 pays it.
                xOwnerView.xEntity.xBaseStats.RemoveEP(liSPCosts[this.iChargeLevel - 1]);
                // An existing buff on the target is refreshed instead of stacked. This return also
                // skips the UtilityFlow increment and the cost rebuild below.
                if (xTarget.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.BuffDEF_DEF))
                {
                    _Spells_BuffDEFInstance xDEFInstance = _Spells_BuffDEFInstance.GetActiveInstanceOfPlayer(xTarget);
                    if (xDEFInstance != null)
                    {
                        xDEFInstance.Refresh(iDuration, this.iSpellLevel, xOwnerView.xEntity.byPlayerNumberOnServer);
                        return;
                    }
                }
                // A new instance gets the caster number, target number, spell level and duration
                // as init floats. The same values are also set directly on the object before
                // Spawn.
                _Spells_BuffDEFInstance xIns = (_Spells_BuffDEFInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes.Bluff_Spells_BuffDEF,
                  xOwnerView.xEntity, xTarget.xEntity.xTransform.v2Pos, true,
                  new float[] { xOwnerView.xEntity.byPlayerNumberOnServer, xTarget.xEntity.byPlayerNumberOnServer, iSpellLevel, iDuration });
                xIns.xBuffedPlayer = xTarget;
                xIns.xPlayerWhoCastTheBuff = xOwnerView;
                xIns.iPowerLevel = xIns.iSpellLevel = iSpellLevel;
                xIns.iDuration = iDuration;
                xIns.Spawn(false);
            }


            if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_UtilityFlow) > 0)
            {
                xOwnerView.xEntity.iUtilityFlowCount++;

            }
            // Costs are rebuilt from the base value on each cast, so the modifier never compounds.
            // For example, a base of 20 with a modifier of 0.75 becomes 15, with fractions
            // truncated.
            this.liSPCosts = new List<int> { SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BuffDEF_EPCost), 0, 0, 0, 0 };

            float fCostMod = GetCostMod(xOwnerView);
            if (fCostMod != 1)
            {
                for (int i = 0; i < liSPCosts.Count; i++)
                {
                    liSPCosts[i] = (int)(liSPCosts[i] * fCostMod);
                }
            }
        }
        

        public override void ExecuteSpellCallback()
        {
            // This runs at most once: it needs the in-cast state and returns once bCasted is set.
            if (!bInCast || bCasted)
            {
                return;
            }
            bCasted = true;
            if (CAS.NumberOfPlayers > 1)
            {
                enBaseSpell = SpellCodex.SpellTypes.NULL;
            }
        }

    }
}

/*
 * Runs the charge-and-cast cycle of the attack buff spell, letting the caster pick which player to
 * buff while charging. In multiplayer the local caster gets a target menu and picks a target by
 * pressing a direction; the client sends that choice to the server with request 100, and the
 * server's RequestFromClient runs CastBuff. Only a non-client role creates or refreshes the buff
 * instance and removes EP. The client keeps its own running count of EP it expects to lose, so
 * several quick picks can't overspend before the server's stat update arrives. Release ends the
 * charge, tells the server with request 101, and aborts, which closes the menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SoG;
using Watchers;


namespace SoG {


    /// <summary>
    /// Charge state for the attack buff; several targets can be buffed in one charge, one cast per
    /// menu pick.
    /// </summary>
    public class BuffATKSpellCharge : SpellCharge {
        public float fFlashGrade;
        public int iFlashDir = 1;
        /// <summary>
        /// Compared with the render colour in Detach to decide whether the tint must be reset.
        /// </summary>
        public Color cFlashCol = Color.PaleGoldenrod;
        /// <summary>
        /// Created only in Enter for the local player in a multiplayer game; null otherwise, and
        /// that null makes Release cast straight away.
        /// </summary>
        PlayerSpellTargetMenuWatcher xTargetMenu;
        public PlayerView xTarget;
        public int iNetworkCounter;
        /// <summary>
        /// EP the client has already spent on casts that the server's stats don't yet show;
        /// subtracted from current EP before each affordability check.
        /// </summary>
        public int iExpectedEPLoss;
        /// <summary>
        /// Client EP value, minus the pending loss, taken at the last cast; Update resets the
        /// pending loss once real EP drops below it.
        /// </summary>
        public int iEPAtLastExpect;
        /// <summary>
        /// Directions (0 up, 1 right, 2 down, 3 left) already held when the charge began; they are
        /// ignored until released, so a held key doesn't pick a target at once.
        /// </summary>
        public System.Collections.Generic.List<byte> lbyInitialMoveDirs = new System.Collections.Generic.List<byte>();

        public BuffATKSpellCharge( int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) : 
                base( iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Only the first charge level costs EP; CastBuff rebuilds this list after each cast
            // and applies the cost modifier.
            liSPCosts = new System.Collections.Generic.List<int>() {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BuffATK_EPCost),
                0, 0, 0, 0
            };
            enBaseSpell = SpellCodex.SpellTypes._Magic_Support_BuffATK;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.bIsMagicSpell = true;
            bChangeDirectionAllowed = false;

            OnConstructed();
        }
        public override void EnterNewLevel(int iLevel, bool bSend) {
            base.EnterNewLevel( iLevel, bSend); 
        }


        /// <summary>
        /// Server side of the client's choices: 100 carries the chosen player number as a float,
        /// and an unknown number falls back to the caster; 101 clears the target and releases.
        /// </summary>
        public override void RequestFromClient(byte byInstructionID, params float[] afParams) {
            switch (byInstructionID) {
                case 100:
                    byte byPlayer = (byte)afParams[0];
                    xTarget = Program.game._Player_GetPlayerViewByNumber( byPlayer );
                    if (xTarget == null) {
                        xTarget = xOwnerView;
                    }
                    CastBuff();
                    break;
                case 101:
                    xTarget = null;
                    Release();
                    break;
            }
        }
        /// <summary>
        /// Each update either fades the cast flash or, while charging, reads the client's direction
        /// input and maps it to a target player.
        /// </summary>
        public override void Update() {
            base.Update();
            // Fades by 0.05 per update, so a grade of 1 takes 20 updates; the effect is cleared
            // once it reaches zero, and nothing else runs during the cast.
            if (bInCast) { //we are casting, fade out the flash
                if (fFlashGrade > 0f) {
                    fFlashGrade -= 0.05f;
                    
                    xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = fFlashGrade;
                    if (fFlashGrade <= 0f) {
                        xOwnerView.xEntity.xRenderComponent.ClearEffect();
                    }
                }
                return;
            }
            //else, can still move
            if (
                Utility.IsWithinRange( xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 904, 907) &&
                xOwnerView.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 4
            ) {//cast anim is almost done, switch back to the charge animation
                // Returns to the charge pose only while the local menu is still open, or for a
                // remote owner whose menu lives on its own client.
                if ((xTargetMenu != null && !xTargetMenu.Closing)  || xOwnerView != CAS.LocalPlayer
                ) {
                    xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
                        (ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying
                    );
                }

            }

            // 0 to 3 mean up, right, down, left; 4 means no new direction this update.
            byte byNum = 4;//if stays 4, all will be cancelled

            //for client only
            if (xOwnerView == CAS.LocalPlayer && xTargetMenu != null && !xTargetMenu.Closing) {
                
                // The server's stats have caught up with the last cast, so the pending loss would
                // be counted twice if kept.
                if (iEPAtLastExpect > xOwnerView.xEntity.xBaseStats.iEP) {//new stat arrived, reset pending
                    iExpectedEPLoss = 0;
                }
                // After iCounter reaches 25, directions held from the start count as fresh
                // presses.
                if (iCounter == 25) {
                    lbyInitialMoveDirs.Clear();
                }

                if (lbyInitialMoveDirs.Contains(0) && !xOwnerView.xEntity.xInput.bMoveUp) {
                    lbyInitialMoveDirs.Remove(0);
                }
                if (lbyInitialMoveDirs.Contains(1) && !xOwnerView.xEntity.xInput.bMoveRight) {
                    lbyInitialMoveDirs.Remove(1);
                }
                if (lbyInitialMoveDirs.Contains(2) && !xOwnerView.xEntity.xInput.bMoveDown) {
                    lbyInitialMoveDirs.Remove(2);
                }
                if (lbyInitialMoveDirs.Contains(3) && !xOwnerView.xEntity.xInput.bMoveLeft) {
                    lbyInitialMoveDirs.Remove(3);
                }

                // Up, right, down, left are tried in that order, so only one new direction is
                // taken per update.
                if (xOwnerView.xEntity.xInput.bMoveUp && !lbyInitialMoveDirs.Contains(0)) {
                    byNum = 0;
                } else if (xOwnerView.xEntity.xInput.bMoveRight && !lbyInitialMoveDirs.Contains(1)) {
                    byNum = 1;
                } else if (xOwnerView.xEntity.xInput.bMoveDown && !lbyInitialMoveDirs.Contains(2)) {
                    byNum = 2;
                } else if (xOwnerView.xEntity.xInput.bMoveLeft && !lbyInitialMoveDirs.Contains(3)) {
                    byNum = 3;
                }
                // Up always targets the caster. Right targets player 2, down player 1, left player
                // 3; when that number is the caster's own, player 0 is used instead. For example,
                // caster 1 pressing down gets player 0, while caster 0 pressing down gets player 1
                // if that player exists. A missing player leaves 4, so nothing happens.
                byte byPlayerChosen = 4;
                if (byNum == 0) {
                    byPlayerChosen = CAS.LocalPlayer.xEntity.byPlayerNumberOnServer;
                } else if (byNum == 1) {
                    byte byOtherOne = 2;
                    if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 2) {
                        byOtherOne = 0;
                    }
                    if (Program.game._Player_GetPlayerViewByNumber(byOtherOne) != null) {
                        byPlayerChosen = byOtherOne;
                    }
                } else if (byNum == 2 && Program.game._Player_GetPlayerViewByNumber(1) != null) {
                    byte byOtherOne = 1;
                    if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 1) {
                        byOtherOne = 0;
                    }
                    if (Program.game._Player_GetPlayerViewByNumber(byOtherOne) != null) {
                        byPlayerChosen = byOtherOne;
                    }

                } else if (byNum == 3 && Program.game._Player_GetPlayerViewByNumber(3) != null) {
                    byte byOtherOne = 3;
                    if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 3) {
                        byOtherOne = 0;
                    }
                    if (Program.game._Player_GetPlayerViewByNumber(byOtherOne) != null) {
                        byPlayerChosen = byOtherOne;
                    }
                }

                //apply buff
                if (byPlayerChosen != 4) {
                    bool bClose = false;

                    // Each menu slot can be picked only once per charge; a repeated press leaves
                    // bClose false.
                    if (!xTargetMenu.liChosen.Contains(byNum)) {
                        // For example, EP 50 with 40 pending and cost 20 leaves 10 usable, so the
                        // cast is refused.
                        if (xOwnerView.xEntity.xBaseStats.iEP - iExpectedEPLoss < liSPCosts[0]) {
                            // iLowEPDisplay must have reached 60 before the notice shows again,
                            // and it restarts at 0 here, which limits how often the warning
                            // appears.
                            if (Program.game.xLocalPlayer.xGUIStuff.iLowEPDisplay >= 60) {
                                Program.game.xLocalPlayer.xGUIStuff.iLowEPDisplay = 0;
                                NoticeImage xNotice = Program.game._EffectMaster_AddEffect(
                                    new NoticeImage(
                                        Program.game.xLocalPlayer.xEntity.xTransform.v2Pos,
                                        RenderMaster.xLocalizedTextures.txNotice_EPTooLow,
                                        NoticeImage.ItemNoticeType.TreasureChest
                                    )
                                );
                                xNotice.xRenderComponent.xTransform = Program.game.xLocalPlayer.xEntity.xTransform;
                                xNotice.xRenderComponent.v2OffsetRenderPos.Y = -24f;
                                xNotice.xRenderComponent.fVirtualHeight = Program.game.xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight + 100f;

                                xNotice.fMoveSpeed = -2f;
                                xNotice.iFrameCount = 30;
                                // Any exception from playing the cue is swallowed so the refusal
                                // still returns normally.
                                try {
                                    Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                                } catch { }
                            }
                            return;
                        }
                        // Choose reports whether the menu is now closing, which ends the charge
                        // below.
                        bClose = xTargetMenu.Choose( byNum );
                        
                        xTarget = Program.game._Player_GetPlayerViewByNumber(byPlayerChosen, true);

                        // The server repeats the cast from this player number through its own
                        // RequestFromClient case 100.
                        SendServerRequest(100, SequenceChannel.Input_2, xTarget.xEntity.byPlayerNumberOnServer);
                        CastBuff();
                    }

                    //the menu is closing, finish the spell
                    if (bClose) { 
                        Release();
                    }


                }
            }

        }
        /// <summary>
        /// Case 1 is a release ordered by the server, case 2 a level change that only a non-local
        /// copy applies.
        /// </summary>
        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams) {
            base.InstructionsFromServer(byInstructionID, afParams);
            switch (byInstructionID) {

                case 1:
                    if (bLocalOrServer) {
                        Release();
                    }//else not, means we still control the sprite and the release is done locally
                    break;

                case 2:
                    if (!bLocalOrServer) {
                        EnterNewLevel((int)afParams[0], false);
                    }
                    break;
            }
        }
        /// <summary>
        /// Closes the target menu along with the charge.
        /// </summary>
        public override void Abort() {
            base.Abort();
            if (xTargetMenu != null) {
                xTargetMenu.Close();
            }

        }
        /// <summary>
        /// Clears the tint only while it still equals the flash colour, so other colours are left
        /// as they are.
        /// </summary>
        public override void Detach() {
            base.Detach();
            if (xOwnerView.xEntity.xRenderComponent.cColor == cFlashCol) {
                xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        /// <summary>
        /// Records which directions are already held so they don't count as picks; with one player
        /// the caster is the only target. The charge animation plays at 1 + (1 - modifier) speed,
        /// so a modifier of 0.8 gives 1.2.
        /// </summary>
        public override void Enter(PlayerView xOwnerView) {
            base.Enter( xOwnerView );
            if (xOwnerView == CAS.LocalPlayer && CAS.NumberOfPlayers>1) {
                xTargetMenu = Program.game._EntityMaster_AddWatcher( new PlayerSpellTargetMenuWatcher(), true ) as PlayerSpellTargetMenuWatcher;
                xTargetMenu.enSpellType = this.enBaseSpell;
                if (xOwnerView.xEntity.xInput.bMoveDown) {
                    lbyInitialMoveDirs.Add(2);
                }
                if (xOwnerView.xEntity.xInput.bMoveLeft) {
                    lbyInitialMoveDirs.Add(3);
                }
                if (xOwnerView.xEntity.xInput.bMoveRight) {
                    lbyInitialMoveDirs.Add(1);
                }
                if (xOwnerView.xEntity.xInput.bMoveUp) {
                    lbyInitialMoveDirs.Add(0);
                }
            }
            if (CAS.NumberOfPlayers == 1) {
                xTarget = xOwnerView;
            }
            //switch animation
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
                (ushort)(520 + xOwnerView.xEntity.byAnimationDirection),
                Animation.CancelOptions.IgnoreIfPlaying, 1f + (1f - fChargeSpeedModifier)
            );

            //Pin-Effect show
            xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(new SortedAnimated(
                Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded
            )
            );
            // The effect follows the owner's transform and draws just above the owner's virtual
            // height.
            xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;
            xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1f;
            this.lxAttachedEffects.Add( xefPowerBalls );
        }
        /// <summary>
        /// Returns early once a cast has begun or finished, so repeated calls from the menu, the
        /// server and input release run only once.
        /// </summary>
        public override void Release() {
            if (bCasted || bInCast) {
                return;
            }
            base.Release();
            // Without a menu the buff is cast only now, on the target Enter set, or on none if no
            // target was set.
            if (xTargetMenu == null) {
                CastBuff();
            }
            
            //reset animation
            if (Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 520, 523)) {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
                    xOwnerView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying
                );
            }
            SendServerRequest(101, SequenceChannel.Input_2);
            ExecuteSpellCallback();
            // Undoes one UtilityFlow count; CastBuff adds one for each cast that isn't a refresh.
            if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_UtilityFlow) > 0) {
                 xOwnerView.xEntity.iUtilityFlowCount--;
            }
            Abort();

        }
        public override void OnAnimationCallback(AnimationInstruction xIns) {
        }
        /// <summary>
        /// Plays the cast animation and makes the owner cancelable, then, if a target is set,
        /// spends EP and applies the buff.
        /// </summary>
        public void CastBuff() {
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation(
                (ushort)(904 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying
            );
            xOwnerView.xEntity.bAttackCancelable = true;
            xOwnerView.xEntity.bSpellCancelable = true;
            xOwnerView.xEntity.bFlashCancelable = true;

            if (xTarget != null) {
                // Example: EP 100, cost 20, nothing pending gives a snapshot of 100 and 20
                // pending; a second cast before the server updates gives a snapshot of 80 and 40
                // pending.
                if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client) {//add to the expect
                    iEPAtLastExpect = xOwnerView.xEntity.xBaseStats.iEP - iExpectedEPLoss;
                    iExpectedEPLoss += liSPCosts[0];
                }
                if (Program.GetTheGame().xNetworkInfo.enCurrentRole != NetworkHelperInterface.NetworkRole.Client) { //Server does the actual spell effect
                    // Duration is in frames at 60 per second; for example, 10 s plus talent level
                    // 2 at 1 s each gives 12 × 60 = 720, doubled to 1440 by the target's badge.
                    int iDuration = (int)((
                        SpellVariable.Get( SpellVariable.Handle.Spells_Utility_BuffATK_DurationInSeconds )
                        + xOwnerView.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_General_GotYouCovered )
                            * SpellVariable.Get( SpellVariable.Handle.Talent_GotYouCovered_ExtraTimeInSeconds )
                    ) * 60f);
                    if (xTarget.xEquipment.HasBadge( PinCodex.PinType.SupportBuffsHasDoubledDuration )) {
                        iDuration *= 2;
                    }
                    // Percent to fraction; for example, base 10 plus 5 per level at level 2 gives
                    // 0.2.
                    float 
                        fBuffPower = ( SpellVariable.Get( SpellVariable.Handle.Spells_Utility_BuffATK_BaseBuffInPct ) +
                        SpellVariable.Get( SpellVariable.Handle.Spells_Utility_BuffATK_PerLevelBuffInPct ) * iSpellLevel ) / 100f;
                    xOwnerView.xEntity.xBaseStats.RemoveEP( liSPCosts[iChargeLevel - 1] );
                    // A target that already has the buff gets its existing instance refreshed with
                    // the new duration, power and caster, and the method returns here, skipping
                    // the UtilityFlow count and the cost rebuild below.
                    if (xTarget.xEntity.xBaseStats.IsBuffActive( BaseStats.StatusEffectSource.BuffATK_ATK )) {
                        _Spells_BuffATKInstance xExisting = _Spells_BuffATKInstance.GetActiveInstanceOfPlayer( xTarget );
                        if (xExisting != null) {
                            xExisting.Refresh( iDuration, fBuffPower, xOwnerView.xEntity.byPlayerNumberOnServer );
                            return;
                        }
                    }
                    _Spells_BuffATKInstance xInst  = Program.game._EntityMaster_AddSpellInstance(
                        SpellCodex.SpellTypes._Magic_Support_BuffATK, xOwnerView.xEntity, xTarget.xEntity.xTransform.v2Pos, true,
                        xOwnerView.xEntity.byPlayerNumberOnServer,
                        xTarget.xEntity.byPlayerNumberOnServer,
                        fBuffPower, iDuration
                    ) as _Spells_BuffATKInstance;
                    xInst.xBuffedPlayer = xTarget;
                    xInst.xPlayerWhoCastTheBuff = xOwnerView;
                    xInst.iPowerLevel = iSpellLevel;
                    xInst.iDuration = iDuration;
                    xInst.fBuffPower = fBuffPower;
                    xInst.Spawn(false);
                }
                if (xOwnerView.xViewStats.GetSkillLevel( SpellCodex.SpellTypes._Talent_General_UtilityFlow ) > 0) {
                    xOwnerView.xEntity.iUtilityFlowCount++;
                }

                // The cost is rebuilt from the base value on every cast, so the modifier is never
                // applied twice; for example, 20 × 0.75 gives 15, and fractions are dropped.
                liSPCosts = new System.Collections.Generic.List<int>() {
                SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BuffATK_EPCost),
                0,0,0,0
            };
                float fTotalChargeMod = GetCostMod( xOwnerView );
                if (fTotalChargeMod != 1f) {
                    for (int i = 0; i < liSPCosts.Count; i++) {
                        liSPCosts[i] = (int)(liSPCosts[i] * fTotalChargeMod);
                    }
                }
            }
        }
        /// <summary>
        /// Acts only once, and only after a cast has started; in multiplayer it also sets the base
        /// spell to NULL.
        /// </summary>
        public override void ExecuteSpellCallback() {
            if (!bInCast || bCasted) {
                return;
            }
            bCasted = true;
            if (CAS.NumberOfPlayers > 1) {
                this.enBaseSpell = SpellCodex.SpellTypes.NULL;
            }
        }
    }

}

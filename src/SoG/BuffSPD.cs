/*
 * Implements a speed buff charge that lets a player buff themselves or a partner, and a timed
 * defence buff instance. BuffSPDSpellCharge is entered when charging starts; in multiplayer the
 * local caster picks a target by pressing a direction in a target menu, and the pick goes to the
 * server as REQUEST_IGNITE. CastBuff then either only predicts the EP spend (network client) or
 * computes duration and power, takes EP and spawns or refreshes a _Spells_BuffSPDInstance. Release
 * ends the charge, tells the server and aborts, which closes the menu. _Spells_BuffDEFInstance
 * counts updates toward its duration and applies three status effects where the role is not
 * Client; a second cast on the same player refreshes the existing instance, and clients follow by
 * SET_ASSIGNED_ENTITY and REQUEST_ABORT instructions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Watchers;
using Watchers;

namespace SoG
{
    /// <summary>
    /// One instance lives per charge; the target menu, the predicted EP spend and the
    /// held-direction list are all per-charge state that Enter sets up and Release or Abort tears
    /// down.
    /// </summary>
    public class BuffSPDSpellCharge : SpellCharge
    {
        /// <summary>
        /// Created in Enter only for the local player with more than one player; elsewhere it stays
        /// null, and Release uses that null to decide whether to cast directly.
        /// </summary>
        private Watchers.PlayerSpellTargetMenuWatcher xTargetMenu;
        public PlayerView xTarget;
        public int iNetworkCounter;
        /// <summary>
        /// Whenever positive, Update lowers this by 0.05 per update during the cast, so a value of
        /// 1 fades out in 20 updates before the effect is cleared.
        /// </summary>
        public float fFlashGrade;
        public int iFlashDir = 1;
        public Color cFlashCol = Color.PaleGoldenrod;
        /// <summary>
        /// EP the client has already spent by prediction but has not yet seen deducted; the target
        /// picker subtracts it so rapid picks cannot exceed real EP.
        /// </summary>
        public int iExpectedEPLoss;
        /// <summary>
        /// EP minus the pending prediction at the last client cast; once real EP falls below this,
        /// the server deduction has arrived and the prediction is dropped.
        /// </summary>
        public int iEPAtLastExpect;

        /// <summary>
        /// Directions (0 up, 1 right, 2 down, 3 left) already held when the charge began; they are
        /// ignored for picking until released so a held key does not instantly choose a target.
        /// </summary>
        public List<byte> lbyInitialMoveDirs = new List<byte>();

        public BuffSPDSpellCharge(int iStartLevel, int iMaxChargeLevel, float fChargeSpeedModifier) : base(iStartLevel, iMaxChargeLevel, fChargeSpeedModifier)
        {
            // Only the first entry is a real cost; CastBuff indexes with iChargeLevel - 1 and
            // rebuilds this list after each cast with the cost modifier applied.
            liSPCosts = new List<int> { SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BuffSPD_EPCost), 0, 0, 0, 0 };

            this.enBaseSpell = SpellCodex.SpellTypes._Magic_Support_BuffSPD;
            this.iMaxChargeLevel = iMaxChargeLevel;
            this.bIsMagicSpell = true;
            // Facing stays fixed while charging, which keeps the 520-plus-direction pose in step
            // with the caster's direction.
            this.bChangeDirectionAllowed = false;

            this.OnConstructed();
        }

        public override void EnterNewLevel(int iLevel, bool bSend)
        {
            base.EnterNewLevel(iLevel, bSend);
        }

        /// <summary>
        /// Server side of the client's choice: REQUEST_IGNITE carries the chosen player number,
        /// REQUEST_RELEASE ends the charge.
        /// </summary>
        public override void RequestFromClient(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == GenericSpellInstruction.REQUEST_IGNITE)
            {
                byte byChosenPlayerNr = (byte)afParams[0];

                this.xTarget = Program.game._Player_GetPlayerViewByNumber(byChosenPlayerNr, false);
                // An unknown or absent player number falls back to the caster, so an ignite always
                // has a target.
                if (this.xTarget == null)
                    this.xTarget = this.xOwnerView;

                this.CastBuff();
            }
            else if (byInstructionID == GenericSpellInstruction.REQUEST_RELEASE)
            {
                // Clearing the target before Release makes Release's own CastBuff call (the server
                // has no target menu) stop after the animation change instead of casting a second
                // buff.
                this.xTarget = null;
                this.Release();
            }
        }

        public override void Update()
        {
            base.Update();

            // While casting only the flash fade runs; target picking happens only before the cast
            // has started.
            if(this.bInCast)
            {
                if (this.fFlashGrade > 0)
                {
                    this.fFlashGrade -= 0.05f;
                    this.xOwnerView.xEntity.xRenderComponent.SetEffect(Program.GetTheGame().dsxEffects["FlashWhite"], 6);
                    this.xOwnerView.xEntity.xRenderComponent.dsfFloatShaderParameters["WhiteGrade"] = this.fFlashGrade;
                    if (this.fFlashGrade <= 0)
                        this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
                }
            }
            else
            {
                // After the cast pose set by CastBuff (904 plus direction, range 904 to 907) has
                // passed frame 4, the caster returns to the charge pose while the menu is still
                // open or for a remote owner, ready for another pick.
                if (Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 904, 907))
                {
                    if(xOwnerView.xEntity.xRenderComponent.GetCurrentAnimation().iRenderedFrame > 4)
                    {
                        if ((this.xTargetMenu != null && !this.xTargetMenu.Closing) || this.xOwnerView != CAS.LocalPlayer)
                        {
                            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
                        }
                    }
                }


                // Player number 4 acts as "nothing chosen"; the cast below runs only if one of the
                // direction branches replaces it.
                byte byChosenPlayerNr = 4;
                if (this.xOwnerView == CAS.LocalPlayer)
                {
                    if(this.xTargetMenu != null && !this.xTargetMenu.Closing)
                    {
                        // Real EP has dropped below the level recorded at the last predicted cast,
                        // so the server has applied the cost and the prediction is reset. Example:
                        // EP 50, cost 10: the cast records 50 and predicts 10; when EP becomes 40,
                        // 50 > 40 resets the prediction to 0.
                        if(iEPAtLastExpect > xOwnerView.xEntity.xBaseStats.iEP)
                        {
                            iExpectedEPLoss = 0;
                        }
                        // When the base counter reaches 25 the held-direction list is emptied, so
                        // any direction still held from the start becomes selectable from then on.
                        if(iCounter == 25)
                        {
                            lbyInitialMoveDirs.Clear();
                        }

                        // A direction leaves the ignored list as soon as it is released, so the
                        // next press of it counts as a fresh choice.
                        if (lbyInitialMoveDirs.Contains(0) && !xOwnerView.xEntity.xInput.bMoveUp)
                        {
                            lbyInitialMoveDirs.Remove(0);
                        }
                        if (lbyInitialMoveDirs.Contains(1) && !xOwnerView.xEntity.xInput.bMoveRight)
                        {
                            lbyInitialMoveDirs.Remove(1);
                        }
                        if (lbyInitialMoveDirs.Contains(2) && !xOwnerView.xEntity.xInput.bMoveDown)
                        {
                            lbyInitialMoveDirs.Remove(2);
                        }
                        if (lbyInitialMoveDirs.Contains(3) && !xOwnerView.xEntity.xInput.bMoveLeft)
                        {
                            lbyInitialMoveDirs.Remove(3);
                        }
                        // The first newly pressed direction wins in the order up, right, down,
                        // left; 4 means no new press.
                        byte byChoose = 4;
                        if (xOwnerView.xEntity.xInput.bMoveUp && !lbyInitialMoveDirs.Contains(0))
                        {
                            byChoose = 0;
                        }
                        else if (xOwnerView.xEntity.xInput.bMoveRight && !lbyInitialMoveDirs.Contains(1))
                        {
                            byChoose = 1;
                        }
                        else if (xOwnerView.xEntity.xInput.bMoveDown && !lbyInitialMoveDirs.Contains(2))
                        {
                            byChoose = 2;
                        }
                        else if (xOwnerView.xEntity.xInput.bMoveLeft && !lbyInitialMoveDirs.Contains(3))
                        {
                            byChoose = 3;
                        }

                        // Up always means the caster; right, down and left map to player 2, 1 and
                        // 3, with player 0 standing in when that slot is the caster. Example: the
                        // caster is player 2 and presses right, so player 0 is chosen if present.
                        if (byChoose == 0)
                        {
                            byChosenPlayerNr = CAS.LocalPlayer.xEntity.byPlayerNumberOnServer;
                        }
                        else if (byChoose == 1)
                        {
                            byte byPartner1 = 2;
                            if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 2)
                                byPartner1 = 0;
                            if (Program.game._Player_GetPlayerViewByNumber(byPartner1, false) != null)
                                byChosenPlayerNr = byPartner1;
                        }
                        else if (byChoose == 2)
                        {
                            // Down and left require that their slot's player exists before the
                            // swap to player 0 is even considered; right skips that first check.
                            if (Program.game._Player_GetPlayerViewByNumber(1, false) != null)
                            {
                                byte byPartner1 = 1;
                                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 1)
                                    byPartner1 = 0;
                                if (Program.game._Player_GetPlayerViewByNumber(byPartner1, false) != null)
                                    byChosenPlayerNr = byPartner1;
                            }
                        }
                        else if (byChoose == 3)
                        {
                            if (Program.game._Player_GetPlayerViewByNumber(3, false) != null)
                            {
                                byte byPartner1 = 3;
                                if (CAS.LocalPlayer.xEntity.byPlayerNumberOnServer == 3)
                                    byPartner1 = 0;
                                if (Program.game._Player_GetPlayerViewByNumber(byPartner1, false) != null)
                                    byChosenPlayerNr = byPartner1;
                            }
                        }

                        if (byChosenPlayerNr != 4)
                        {
                            bool bResult = false;
                            // A direction already chosen in the menu is not cast again; bResult
                            // then stays false and the charge is not released.
                            if (!xTargetMenu.liChosen.Contains(byChoose))
                            {
                                // Available EP is real EP minus the pending prediction; if that is
                                // below the cost, the pick is refused.
                                if(xOwnerView.xEntity.xBaseStats.iEP - iExpectedEPLoss < liSPCosts[0])
                                {
                                    // The notice and sound are shown only when iLowEPDisplay has
                                    // reached 60, and resetting it to 0 stops them repeating every
                                    // frame while the key is held.
                                    if (Program.game.xLocalPlayer.xGUIStuff.iLowEPDisplay >= 60)
                                    {
                                        Program.game.xLocalPlayer.xGUIStuff.iLowEPDisplay = 0;
                                        NoticeImage xNewNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(Program.game.xLocalPlayer.xEntity.xTransform.v2Pos, RenderMaster.xLocalizedTextures.txNotice_EPTooLow, NoticeImage.ItemNoticeType.TreasureChest));
                                        xNewNotice.xRenderComponent.xTransform = Program.game.xLocalPlayer.xEntity.xTransform;
                                        xNewNotice.xRenderComponent.v2OffsetRenderPos.Y = -24;
                                        xNewNotice.xRenderComponent.fVirtualHeight = Program.game.xLocalPlayer.xEntity.xRenderComponent.fVirtualHeight + 100f;
                                        xNewNotice.fMoveSpeed = -2f;
                                        xNewNotice.iFrameCount = 30;

                                        try
                                        {
                                            Program.game.xSoundSystem.PlayInterfaceCue("NoMana");
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    // Returning ends this update without choosing, so the menu
                                    // stays open and the player can retry once EP allows.
                                    return;
                                }
                                // The menu records the pick; its return value decides below
                                // whether the whole charge ends now.
                                bResult = xTargetMenu.Choose(byChoose, true);
                                this.xTarget = Program.game._Player_GetPlayerViewByNumber(byChosenPlayerNr, true);
                                // The server resolves the same player number in RequestFromClient
                                // and runs its own CastBuff, while the local CastBuff runs right
                                // after.
                                SendServerRequest(GenericSpellInstruction.REQUEST_IGNITE, SequenceChannel.Input_2, new float[] { xTarget.xEntity.byPlayerNumberOnServer });
                                this.CastBuff();
                            }

                            if (bResult)
                            {
                                Release();
                            }
                        }
                    }
                }
            }
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            base.InstructionsFromServer(byInstructionID, afParams);

            // Release is acted on only by the local owner or the server; ENTER_NEW_LEVEL only by
            // remote copies, with bSend false so the level change is not sent back.
            if (byInstructionID == GenericSpellInstruction.RELEASE)
            {
                if (this.bLocalOrServer)
                    Release();
            }
            else if (byInstructionID == GenericSpellInstruction.ENTER_NEW_LEVEL)
            {
                if (!bLocalOrServer)
                    this.EnterNewLevel((int)afParams[0], false);
            }
        }

        public override void Abort()
        {
            base.Abort();
            // Closing the menu here covers both a normal end through Release and any other abort
            // of the charge.
            if (this.xTargetMenu != null)
            {
                this.xTargetMenu.Close();
            }
        }

        public override void Detach()
        {
            base.Detach();
            // The colour is reset only when it still equals the flash colour, leaving any other
            // tint set on the entity untouched.
            if (this.xOwnerView.xEntity.xRenderComponent.cColor == this.cFlashCol)
            {
                this.xOwnerView.xEntity.xRenderComponent.cColor = Color.White;
                this.xOwnerView.xEntity.xRenderComponent.ClearEffect();
            }
        }

        public override void Enter(PlayerView xOwnerView)
        {
            base.Enter(xOwnerView);

            // The target menu exists only for the local caster in multiplayer; directions already
            // held at this moment are recorded so they are ignored at first.
            if (xOwnerView == CAS.LocalPlayer && CAS.NumberOfPlayers > 1)
            {
                this.xTargetMenu = Program.game._EntityMaster_AddWatcher(new PlayerSpellTargetMenuWatcher(), true) as PlayerSpellTargetMenuWatcher;
                this.xTargetMenu.enSpellType = this.enBaseSpell;

                if(xOwnerView.xEntity.xInput.bMoveDown)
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
            // With a single player the caster is the only possible target, so Release can cast at
            // once without a menu.
            if (CAS.NumberOfPlayers == 1)
            {
                this.xTarget = xOwnerView;
            }

            // The third argument is 1 + (1 - fChargeSpeedModifier); for example a modifier of 0.8
            // gives 1.2.
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(520 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying, 1 + (1 - this.fChargeSpeedModifier));
            this.xefPowerBalls = Program.GetTheGame()._EffectMaster_AddEffect(
                new SortedAnimated(Vector2.Zero, SortedAnimated.SortedAnimatedEffects.ChargeEffect_Balls_Air, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));

            // Sharing the owner's transform makes the charge effect follow the caster; the height
            // one above the caster orders it in front.
            this.xefPowerBalls.xRenderComponent.xTransform = xOwnerView.xEntity.xTransform;

            this.xefPowerBalls.xRenderComponent.fVirtualHeight = xOwnerView.xEntity.xRenderComponent.fVirtualHeight + 1;

            // Adding it to lxAttachedEffects keeps it among the effects owned by this charge.
            this.lxAttachedEffects.Add(this.xefPowerBalls);
        }

        public override void Release()
        {
            // Guard so a second release, for example the server's RELEASE arriving after a local
            // one, does nothing once the cast has started or finished.
            if (this.bCasted || this.bInCast) return;

            base.Release();
            // Without a menu (single player, or the server copy) the cast happens here; with a
            // menu the target was already buffed when a direction was picked.
            if (this.xTargetMenu == null)
            {
                this.CastBuff();
            }
            
            // Only the charge pose (520 to 523) is replaced by the plain direction pose; a running
            // cast pose is left to finish.
            if (Utility.IsWithinRange(xOwnerView.xEntity.xRenderComponent.iActiveAnimation, 520, 523))
            {
                xOwnerView.xEntity.xRenderComponent.SwitchAnimation(xOwnerView.xEntity.byAnimationDirection, Animation.CancelOptions.IgnoreIfPlaying);
            }

            this.SendServerRequest(GenericSpellInstruction.REQUEST_RELEASE, SequenceChannel.Input_2);

            this.ExecuteSpellCallback();
            // Paired with the increment in CastBuff: each cast adds one to iUtilityFlowCount and
            // the release takes one back.
            if (xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_UtilityFlow) > 0)
            {
                xOwnerView.xEntity.iUtilityFlowCount--;
            }
            this.Abort();
        }

        public override void OnAnimationCallback(AnimationInstruction xIns)
        {
           
        }

        public void CastBuff()
        {
            //fix the animation
            xOwnerView.xEntity.xRenderComponent.SwitchAnimation((ushort)(904 + xOwnerView.xEntity.byAnimationDirection), Animation.CancelOptions.IgnoreIfPlaying);
            xOwnerView.xEntity.bAttackCancelable = true;
            xOwnerView.xEntity.bSpellCancelable = true;
            xOwnerView.xEntity.bFlashCancelable = true;

            // The cast pose and cancel flags are set even without a target; this is how a release
            // with no chosen target ends quietly.
            if (this.xTarget == null) return;

            // A network client only predicts the EP cost; the server computes the buff and deducts
            // EP itself.
            if (CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client)
            {
                this.iEPAtLastExpect = this.xOwnerView.xEntity.xBaseStats.iEP - this.iExpectedEPLoss;
                this.iExpectedEPLoss += this.liSPCosts[0];
            }
            else
            {
                // Duration is converted from seconds to frames at 60 per second. Example: 10 base
                // seconds plus talent level 2 times 5 extra seconds gives (10 + 10) * 60 = 1200
                // frames, doubled to 2400 with the target's badge.
                int iDuration = (int)((SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_DurationInSeconds) +
                    xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_GotYouCovered) * SpellVariable.Get(SpellVariable.Handle.Talent_GotYouCovered_ExtraTimeInSeconds)) * 60);
                if (xTarget.xEquipment.HasBadge(PinCodex.PinType.SupportBuffsHasDoubledDuration))
                {
                    iDuration *= 2;
                }
                float fBuffPower = SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_BaseBuffInPct) +
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_PerLevelBuffInPct) * iSpellLevel;

                // The cost is indexed by the charge level, so iChargeLevel must be at least 1 and
                // at most the list length of 5.
                xOwnerView.xEntity.xBaseStats.RemoveEP(this.liSPCosts[this.iChargeLevel - 1]);

                // A target already under this buff gets its running instance refreshed instead of
                // a second instance; this return also skips the UtilityFlow count and the cost
                // rebuild below.
                if (xTarget.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.BuffSPD_ASPD))
                {
                    _Spells_BuffSPDInstance xActiveInstance = _Spells_BuffSPDInstance.GetActiveInstanceOfPlayer(this.xTarget);
                    if (xActiveInstance != null)
                    {
                        xActiveInstance.Refresh(iDuration, fBuffPower, xOwnerView.xEntity.byPlayerNumberOnServer);
                        return;
                    }
                }

                _Spells_BuffSPDInstance xBuff = Program.game._EntityMaster_AddSpellInstance(
                    SpellCodex.SpellTypes._Buff_SPD, xOwnerView.xEntity, xTarget.xEntity.xTransform.v2Pos, true,
                    xOwnerView.xEntity.byPlayerNumberOnServer, xTarget.xEntity.byPlayerNumberOnServer, fBuffPower, iDuration) as _Spells_BuffSPDInstance;
                xBuff.xBuffedPlayer = this.xTarget;
                xBuff.xPlayerWhoCastTheBuff = this.xOwnerView;
                xBuff.iPowerLevel = this.iSpellLevel;
                xBuff.iDuration = iDuration;
                xBuff.fBuffPower = fBuffPower;
                xBuff.Spawn(false);
            }

            if (this.xOwnerView.xViewStats.GetSkillLevel(SpellCodex.SpellTypes._Talent_General_UtilityFlow) > 0)
            {
                xOwnerView.xEntity.iUtilityFlowCount++;
            }

            // The cost list is rebuilt from the base value each cast so the modifier is applied to
            // the base once, not compounded. Example: cost 15 with modifier 0.9 gives (int)13.5 =
            // 13.
            this.liSPCosts = new List<int> { SpellVariable.GetInt(SpellVariable.Handle.Spells_Utility_BuffSPD_EPCost), 0, 0, 0, 0 };
            float fMod = GetCostMod(this.xOwnerView);
            if (fMod != 1)
            {
                for (int i = 0; i < this.liSPCosts.Count; i++)
                {
                    this.liSPCosts[i] = (int)(this.liSPCosts[i] * fMod);
                }
            }
        }

        public override void ExecuteSpellCallback()
        {
            // Runs its body only once per cast: bCasted is set on the first call after the cast
            // starts, and later calls return here.
            if (!this.bInCast || this.bCasted)
                return;

            this.bCasted = true;
            // In multiplayer the charge's base spell type is cleared after casting; with one
            // player it is kept.
            if (CAS.NumberOfPlayers > 1)
                this.enBaseSpell = SpellCodex.SpellTypes.NULL;
        }
    }

    /// <summary> Not a spell charge, a buff countdown that also stacks up similar buffs and handles them. </summary>
    public class _Spells_BuffDEFInstance : ISpellInstance
    {
        public PlayerView xBuffedPlayer;
        public PlayerView xPlayerWhoCastTheBuff;

        public int iExistTimer;
        public int iSpellLevel;
        public int iDuration;

        /// <summary> Returns the _BuffDEF instance for a given player if active, otherwise null. </summary>
        public static _Spells_BuffDEFInstance GetActiveInstanceOfPlayer(PlayerView xView)
        {
            _Spells_BuffDEFInstance xResult = null;
            // Linear scan of all active spell instances; the first defence buff whose target is
            // this player is returned.
            foreach (ISpellInstance xInst in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
            {
                if (xInst is _Spells_BuffDEFInstance && (xInst as _Spells_BuffDEFInstance).xBuffedPlayer == xView)
                {
                    xResult = xInst as _Spells_BuffDEFInstance;
                    break;
                }
            }
            return xResult;
        }

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Init floats are caster number, target number, spell level and duration in frames, in
            // the order CastArbitrary passes them.
            byte byCasterID = (byte)p_afInitFloats[0];
            byte byTargetID = (byte)p_afInitFloats[1];
            this.iSpellLevel = this.iPowerLevel = (int)p_afInitFloats[2];
            this.iDuration = (int)p_afInitFloats[3];

            this.xPlayerWhoCastTheBuff = Program.game._Player_GetPlayerViewByNumber(byCasterID, true);
            this.xBuffedPlayer = Program.game._Player_GetPlayerViewByNumber(byTargetID, true);
            // If either player cannot be found, the instance destroys itself instead of applying
            // anything.
            if (xBuffedPlayer != null && xPlayerWhoCastTheBuff != null)
            {
                this.Spawn();
            }
            else
            {
                this.bToBeDestroyed = true;
            }
        }

        public void Spawn(bool bFromRefresh = false)
        {
            // The icon flag is true only with buff icons enabled, on a first spawn rather than a
            // refresh, and when the local player cast or received the buff.
            Program.game._EntityMaster_AddWatcher(new FortifyEffectWatcher(this.xBuffedPlayer,
                Program.game.xOptions.iShowBuffIcons == 1 && !bFromRefresh && (this.xPlayerWhoCastTheBuff == CAS.LocalPlayer || CAS.LocalPlayer == this.xBuffedPlayer)), true);

            // Stats are changed only where the role is not Client; clients run Spawn only for the
            // visual watcher.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                float fBuffPower = SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_DEFBaseBuffInPct) + 
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_DEFPerLevelBuffInPct) * iSpellLevel;
                // Defence and shield regen are turned from percent to a fraction; EP regen keeps
                // the raw sum. Example: base 10 plus 5 per level at level 2 gives 20, applied as
                // 0.2.
                fBuffPower /= 100;

                float fBuffEPPower = SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_EPREGBaseBuffInPct) + 
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_EPREGPerLevelBuffInPct) * iSpellLevel;

                float fBuffShieldPower = SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_SREGBaseBuffInPct) +
                    SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffDEF_SREGPerLevelBuffInPct) * iSpellLevel;
                fBuffShieldPower /= 100;

                this.xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BuffDEF_DEF, new BaseStats.EBuffFloat(iDuration, fBuffPower, EquipmentInfo.StatEnum.DEFMultiplier, false), true);
                this.xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BuffDEF_EPReg, new BaseStats.EBuffFloat(iDuration, fBuffEPPower, EquipmentInfo.StatEnum.EPRegen, false), true);
                this.xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BuffDEF_ShieldReg, new BaseStats.EBuffFloat(iDuration, fBuffShieldPower, EquipmentInfo.StatEnum.ShldRegen, false), true);
            }
        }

        public void Refresh(int iNewDuration, int iNewSpellLevel, byte byNewOwner)
        {
            this.xPlayerWhoCastTheBuff = Program.game._Player_GetPlayerViewByNumber(byNewOwner, true);
            this.iDuration = iNewDuration;
            this.iExistTimer = 0;
            // A weaker or equal recast keeps the stronger level and only renews owner and
            // duration; a stronger one removes the old effects so Spawn reapplies them at the new
            // level.
            if (iNewSpellLevel > this.iSpellLevel)
            {
                this.iSpellLevel = iNewSpellLevel;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffDEF_DEF);
                    this.xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffDEF_EPReg);
                    this.xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffDEF_ShieldReg);
                }
            }

            this.Spawn(true);
            // Clients receive duration, the kept spell level and the new owner and run the same
            // Refresh through InstructionsFromServer.
            this.SendClientInstruction(GenericInterfaceInstructions.SET_ASSIGNED_ENTITY, new float[] { iNewDuration, iSpellLevel, byNewOwner });
        }

        /// <summary> Casts the buff on a player without a caster, refreshing it if the player already has that buff. Used in scripted sequences. </summary>
        public static void CastArbitrary(PlayerView xView, int iDuration, int iSpellLevel)
        {
            _Spells_BuffDEFInstance xActiveInstance;
            if (xView.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.BuffDEF_DEF))
            {
                xActiveInstance = _Spells_BuffDEFInstance.GetActiveInstanceOfPlayer(xView);
                if (xActiveInstance != null)
                {
                    xActiveInstance.Refresh(iDuration, iSpellLevel, xView.xEntity.byPlayerNumberOnServer); return;
                }
            }

            // The caster is also the target; the spell level is passed in the slot Init reads as
            // the third float.
            _Spells_BuffDEFInstance xBuff = Program.game._EntityMaster_AddSpellInstance(
                SpellCodex.SpellTypes._Buff_DEF, xView.xEntity, xView.xEntity.xTransform.v2Pos, true,
                xView.xEntity.byPlayerNumberOnServer, xView.xEntity.byPlayerNumberOnServer, iSpellLevel, iDuration) as _Spells_BuffDEFInstance;
            xBuff.xBuffedPlayer = xView;
            xBuff.xPlayerWhoCastTheBuff = xView;
            xBuff.iPowerLevel = xBuff.iSpellLevel = iSpellLevel;
            xBuff.iDuration = iDuration;
            xBuff.Spawn();
        }


        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
        }

        public override void ClientUpdate()
        {
            base.ClientUpdate();

            // Clients advance their own timer too, but Update only cancels where the role is not
            // Client, so clients wait for REQUEST_ABORT.
            this.Update();
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            if (byInstructionID == GenericInterfaceInstructions.SET_ASSIGNED_ENTITY)
            {
                this.Refresh((int)afParams[0], (int)afParams[1], (byte)afParams[2]);
            }
            else if (byInstructionID == GenericInterfaceInstructions.REQUEST_ABORT)
            {
                this.Cancel();
            }
        }

        public override void Update()
        {
            // The timer does not advance during cutscenes, so cutscene time does not count toward
            // the buff duration.
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }

            if (this.bToBeDestroyed)
                return;
            
            // Duration and this timer are both in updates; with a duration of 1200 the buff ends
            // on the 1200th counted update.
            iExistTimer++;

            if (this.xBuffedPlayer != null) // Buff player dead?
            {
                if (iExistTimer >= iDuration && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    this.Cancel();
                    return;
                }
            }
            else
            {
                this.bToBeDestroyed = true;
            }
        }

        public void Cancel()
        {
            // Stats are only removed where they were added, off-client; the instance is marked for
            // destruction on every side.
            if (this.xBuffedPlayer != null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                this.xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffDEF_DEF);
                this.xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffDEF_EPReg);
                this.xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffDEF_ShieldReg);
            }

            this.bToBeDestroyed = true;

            // Only the local caster sees and hears the expiry notice.
            if (this.xPlayerWhoCastTheBuff == CAS.LocalPlayer)
            {
                ShowBuffExpiredNotice(xBuffedPlayer);
            }

            // Sent through cutscenes so clients still drop their copy if the buff ends while a
            // cutscene runs.
            this.SendClientInstruction_ThroughCutscene(GenericInterfaceInstructions.REQUEST_ABORT);
        }

        public static void ShowBuffExpiredNotice(PlayerView xBuffedPlayer)
        {
            Program.GetTheGame().xSoundSystem.PlayCue("BuffDown", xBuffedPlayer.xEntity.xTransform);

            Texture2D txImage = RenderMaster.xLocalizedTextures.txNotice_BuffExpired;
            Texture2D txBuff = HudRenderComponent.txBuffProtect;
            Texture2D txBuffTimer = HudRenderComponent.txBufftimerFrame;
            if (Program.game.xOptions.iShowBuffIcons == 1)
            {
                // Each notice raises iBuffNoticeMos by 40, which lifts the notices' draw height by
                // 4 so several expiry notices do not draw at the same height.
                xBuffedPlayer.xEntity.iBuffNoticeMos += 40;
                txImage = HudRenderComponent.txBuffEndArrow;


                int iMoveUpTime = 5;
                NoticeImage xNewNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos, txImage, NoticeImage.ItemNoticeType.TreasureChest));
                xNewNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNewNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                // The arrow sits right of centre by half its width plus 2; the timer frame and
                // icon below both use the icon's half width to the left.
                xNewNotice.xRenderComponent.v2OffsetRenderPos.X = (txImage.Width / 2) + 2;
                xNewNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                xNewNotice.fMoveSpeed = -2;
                xNewNotice.iFrameCount = 30;
                // Fade and finish frames are pushed back by iMoveUpTime (5 frames) so each notice
                // stays visible a little longer.
                xNewNotice.iFadeFrame += iMoveUpTime;
                xNewNotice.iFinishFrame += iMoveUpTime;

                xNewNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos, txBuffTimer, NoticeImage.ItemNoticeType.TreasureChest));
                xNewNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNewNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                xNewNotice.xRenderComponent.v2OffsetRenderPos.X = -(txBuff.Width / 2) + 2;
                xNewNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                xNewNotice.fMoveSpeed = -2;
                xNewNotice.iFrameCount = 30;
                xNewNotice.iFadeFrame += iMoveUpTime;
                xNewNotice.iFinishFrame += iMoveUpTime;

                xNewNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos, txBuff, NoticeImage.ItemNoticeType.TreasureChest));
                xNewNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNewNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                xNewNotice.xRenderComponent.v2OffsetRenderPos.X = -(txBuff.Width / 2) + 2;
                xNewNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                xNewNotice.fMoveSpeed = -2;
                xNewNotice.iFrameCount = 30;
                xNewNotice.iFadeFrame += iMoveUpTime;
                xNewNotice.iFinishFrame += iMoveUpTime;
            }
        }

        public override void UpdatePosition()
        {
        }

        public override void OnDestroy()
        {
            // When the level unloads, a pending worn-off display is scheduled for the local caster
            // or target, 25 frames plus 30 for each SPD or ATK display already pending. Example:
            // only SPD pending gives 55.
            if (Program.game.xLevelMaster.bUnloadingLevel)
            {
                if (this.xPlayerWhoCastTheBuff == CAS.LocalPlayer || CAS.LocalPlayer == this.xBuffedPlayer)
                {
                    byte byTimingOffset = 0;
                    if (xBuffedPlayer.xEntity.byShowSPDBuffWornOff > 0)
                    {
                        byTimingOffset += 30;
                    }
                    if (xBuffedPlayer.xEntity.byShowATKBuffWornOff > 0)
                    {
                        byTimingOffset += 30;
                    }
                    xBuffedPlayer.xEntity.byShowDEFBuffWornOff = (byte)(25 + byTimingOffset);
                }
            }
            // Destroying without Cancel (such as on unload) still removes the three status effects
            // where they were applied.
            if (this.xBuffedPlayer != null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                this.xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffDEF_DEF);
                this.xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffDEF_EPReg);
                this.xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffDEF_ShieldReg);
            }
            base.OnDestroy();
        }
    }
}

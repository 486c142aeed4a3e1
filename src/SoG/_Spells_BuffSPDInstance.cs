/*
 * Runs a haste buff that adds matching ASPD and CSPD status effects to one player for iDuration
 * frames. CastArbitrary works out the power from the spell level, then either refreshes the
 * player's existing instance or creates a new one and calls Spawn. Status effects are added and
 * removed only when the role is not Client. Clients mirror the server through instruction 0, which
 * refreshes, and instruction 1, which cancels. Update counts frames outside cutscenes, and the
 * server cancels the buff once the count reaches the duration. Cancel and OnDestroy both strip the
 * stats, and Cancel can also show a "buff expired" notice over the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SoG
{
    public class _Spells_BuffSPDInstance : ISpellInstance
    {
        /// <summary>
        /// Linear scan of all active spell instances; returns the first one buffing this view, or
        /// null.
        /// </summary>
        public static _Spells_BuffSPDInstance GetActiveInstanceOfPlayer(PlayerView xView)
        {
            foreach (ISpellInstance xInstance in Program.game.xEntityMaster.dixActiveSpellInstances.Values)
                if (xInstance is _Spells_BuffSPDInstance && (xInstance as _Spells_BuffSPDInstance).xBuffedPlayer == xView)
                    return xInstance as _Spells_BuffSPDInstance;
            return null;
        }

        public PlayerView xBuffedPlayer;
        public PlayerView xPlayerWhoCastTheBuff;


        /// <summary>
        /// Frames since Spawn or the last Refresh; Refresh resets it to 0.
        /// </summary>
        public int iExistTimer;
        public float fBuffPower;
        public int iDuration;

        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Init reads caster number, buffed player number, power and duration, in the same
            // order as the trailing values CastArbitrary passes.
            byte byCasterPlayerNumber = (byte)p_afInitFloats[0];
            byte byBuffedPlayerNumber = (byte)p_afInitFloats[1];
            fBuffPower = p_afInitFloats[2];
            iDuration = (int)p_afInitFloats[3];

            xPlayerWhoCastTheBuff = Program.game._Player_GetPlayerViewByNumber(byCasterPlayerNumber);
            xBuffedPlayer = Program.game._Player_GetPlayerViewByNumber(byBuffedPlayerNumber);

            // If either player number resolves to null, the instance is destroyed without applying
            // anything.
            if (xBuffedPlayer != null && xPlayerWhoCastTheBuff != null)
                Spawn();
            else
                bToBeDestroyed = true;
        }

        public void Spawn(bool bFromRefresh = false)
        {
            // A watcher is added on every call, refreshes included. Its flag is true only when
            // iShowBuffIcons is 1, this is not a refresh, and the local player either cast or
            // received the buff.
            Program.game._EntityMaster_AddWatcher(new Watchers.HasteEffectWatcher(xBuffedPlayer, Program.game.xOptions.iShowBuffIcons == 1 && !bFromRefresh && (xPlayerWhoCastTheBuff == CAS.LocalPlayer || CAS.LocalPlayer == xBuffedPlayer)));
            // Both status effects share the same duration and power and differ only in their stat,
            // ASPD or CSPD.
            if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BuffSPD_ASPD,
                    new BaseStats.EBuffFloat(iDuration, fBuffPower, EquipmentInfo.StatEnum.ASPD, false), true);
                xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect(BaseStats.StatusEffectSource.BuffSPD_CSPD,
                    new BaseStats.EBuffFloat(iDuration, fBuffPower, EquipmentInfo.StatEnum.CSPD, false), true);
            }
        }

        /// <summary>
        /// Owner, duration and timer always take the new values, but power only ever rises. For
        /// example, a current 20 with a new 15 keeps 20 and just restarts the duration. A stronger
        /// value first removes the old effects so that Spawn re-adds them at the new power.
        /// </summary>
        public void Refresh(int iNewDuration, float fNewStrength, byte byNewOwner)
        {
            xPlayerWhoCastTheBuff = Program.game._Player_GetPlayerViewByNumber(byNewOwner);
            iDuration = iNewDuration;
            iExistTimer = 0;

            if (fNewStrength > fBuffPower)
            {
                fBuffPower = fNewStrength;
                if (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                {
                    xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffSPD_ASPD);
                    xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffSPD_CSPD);
                }
            }
            Spawn(true);
            // Sends the kept power, not fNewStrength, so clients end up with the same value as the
            // server.
            SendClientInstruction(0, iNewDuration, fBuffPower, byNewOwner);
        }
        public override void OnGameStateInterrupt(StateMaster.StateInterruptReason byInterruptType)
        {
            
        }

        /// <summary>
        /// Clients run the same Update, but it cancels only off the client. Client copies therefore
        /// just count and wait for instruction 1.
        /// </summary>
        public override void ClientUpdate()
        {
            base.ClientUpdate();
            Update();
        }

        public override void InstructionsFromServer(byte byInstructionID, params float[] afParams)
        {
            // Instruction 0 carries duration, power and caster number, in the order Refresh sends
            // them.
            if (byInstructionID == 0)
                Refresh((int)afParams[0], afParams[1], (byte)afParams[2]);
            if (byInstructionID == 1)
                Cancel();
        }

        public override void Update()
        {
            // A cutscene pauses the timer, so buff time does not run out during it.
            if (Program.game.xCutsceneMaster.bInCutscene)
                return;
            if (bToBeDestroyed)
                return;
            iExistTimer++;
            if (xBuffedPlayer != null)
            {
                // With a duration of 600, Cancel runs on the 600th counted frame.
                if (iExistTimer >= iDuration && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
                    Cancel();
            }
            else
                bToBeDestroyed = true;
        }

        /// <summary>
        /// On the server this strips both stats and relays instruction 1. Each client then runs
        /// Cancel too and shows the notice if its local player was the caster.
        /// </summary>
        public void Cancel()
        {
            if (xBuffedPlayer != null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffSPD_ASPD);
                xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffSPD_CSPD);
            }
            bToBeDestroyed = true;

            if (xPlayerWhoCastTheBuff == CAS.LocalPlayer)
                ShowBuffExpiredNotice(xBuffedPlayer);
            SendClientInstruction_ThroughCutscene(1);
        }

        public static void CastArbitrary(PlayerView xView, int iDuration, int iSpellLevel)
        {
            // Power is the base percentage plus the per-level percentage times the level. For
            // example, base 10 and 5 per level at level 3 give 25.
            float fBuffPower = SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_BaseBuffInPct) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffSPD_PerLevelBuffInPct) * iSpellLevel;

            // The existing instance is reused only when the ASPD buff is active and an instance
            // for this view is found; otherwise a new one is created. Refresh passes the player's
            // own number as the new caster.
            if (xView.xEntity.xBaseStats.IsBuffActive(BaseStats.StatusEffectSource.BuffSPD_ASPD))
            {
                _Spells_BuffSPDInstance xOldInstance = GetActiveInstanceOfPlayer(xView);
                if (xOldInstance != null)
                {
                    xOldInstance.Refresh(iDuration, fBuffPower, xView.xEntity.byPlayerNumberOnServer);
                    return;
                }
            }

            // The player is both caster and target here. The fields are set directly on the
            // returned instance and then Spawn is called.
            _Spells_BuffSPDInstance xInstance = (_Spells_BuffSPDInstance)Program.game._EntityMaster_AddSpellInstance(SpellCodex.SpellTypes._Tactics_3_BuffSPD,
                xView.xEntity, xView.xEntity.xTransform.v2Pos, true, xView.xEntity.byPlayerNumberOnServer,
                xView.xEntity.byPlayerNumberOnServer, fBuffPower, iDuration);
            xInstance.xBuffedPlayer = xView;
            xInstance.xPlayerWhoCastTheBuff = xView;

            xInstance.iPowerLevel = iSpellLevel;
            xInstance.iDuration = iDuration;
            xInstance.fBuffPower = fBuffPower;
            xInstance.Spawn();
        }

        public static void ShowBuffExpiredNotice(PlayerView xBuffedPlayer)
        {
            Texture2D txIcon = RenderMaster.xLocalizedTextures.txNotice_BuffExpired;
            Texture2D txHaste = HudRenderComponent.txBuffHaste;
            Texture2D txTrim = HudRenderComponent.txBufftimerFrame;
            // When iShowBuffIcons is 0, no sound or notice is produced.
            if (Program.game.xOptions.iShowBuffIcons > 0)
                {
                    Program.GetTheGame().xSoundSystem.PlayCue("BuffDown", xBuffedPlayer.xEntity.xTransform);
                    // Each notice adds 40 to iBuffNoticeMos, and divided by 10 that lifts this
                    // notice's virtual height by 4.
                    xBuffedPlayer.xEntity.iBuffNoticeMos += 40;
                    txIcon = HudRenderComponent.txBuffEndArrow;
                    // Creates three notices: an end arrow, a frame and the haste icon. All three
                    // are attached to the player's transform at Y -23 and move at -2 for 30
                    // frames, with fade and finish pushed 5 frames later.
                    int iFrameOffset = 5;
                    NoticeImage xWatchOver = null;
                    xWatchOver = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos, txIcon, NoticeImage.ItemNoticeType.TreasureChest));
                    xWatchOver.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                    xWatchOver.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    // Integer division, so an arrow 10 pixels wide sits at X 7, on the right.
                    xWatchOver.xRenderComponent.v2OffsetRenderPos.X = txIcon.Width / 2 + 2;
                    xWatchOver.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                    xWatchOver.fMoveSpeed = -2;
                    xWatchOver.iFrameCount = 30;
                    
                    
                    xWatchOver.iFadeFrame += iFrameOffset;
                    xWatchOver.iFinishFrame += iFrameOffset;

                    xWatchOver = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos, txTrim, NoticeImage.ItemNoticeType.TreasureChest));
                    xWatchOver.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                    xWatchOver.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    // The frame uses the haste icon's width, so it lines up exactly over the icon
                    // on the left.
                    xWatchOver.xRenderComponent.v2OffsetRenderPos.X = -txHaste.Width / 2 + 2;
                    xWatchOver.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                    xWatchOver.fMoveSpeed = -2;
                    xWatchOver.iFrameCount = 30;

                    
                    xWatchOver.iFadeFrame += iFrameOffset;
                    xWatchOver.iFinishFrame += iFrameOffset;
                    xWatchOver = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos, txHaste, NoticeImage.ItemNoticeType.TreasureChest));
                    xWatchOver.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                    xWatchOver.xRenderComponent.v2OffsetRenderPos.Y = -23;
                    xWatchOver.xRenderComponent.v2OffsetRenderPos.X = -txHaste.Width / 2 + 2;
                    xWatchOver.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 100 + xBuffedPlayer.xEntity.iBuffNoticeMos / 10f;
                    xWatchOver.fMoveSpeed = -2;
                    xWatchOver.iFrameCount = 30;


                    xWatchOver.iFadeFrame += iFrameOffset;
                    xWatchOver.iFinishFrame += iFrameOffset;
                }

        }

        public override void UpdatePosition()
        {
            
        }

        public override void OnDestroy()
        {
            // During a level unload, and only if the local player cast or received the buff, a
            // worn-off marker of 25 is set. It gains 30 for each ATK or DEF marker already
            // showing, so both give 85.
            if (Program.game.xLevelMaster.bUnloadingLevel)
            {
                if (xPlayerWhoCastTheBuff == CAS.LocalPlayer ||
                    CAS.LocalPlayer == xBuffedPlayer)
                {
                    byte byExtraTime = 0;
                    if (this.xBuffedPlayer.xEntity.byShowATKBuffWornOff > 0)
                        byExtraTime += 30;
                    if (this.xBuffedPlayer.xEntity.byShowDEFBuffWornOff > 0)
                        byExtraTime += 30;
                    this.xBuffedPlayer.xEntity.byShowSPDBuffWornOff = (byte)(25 + byExtraTime);
                }
            }
            // The server strips the stats however the instance ends, including level unloads.
            if (xBuffedPlayer != null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client)
            {
                xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffSPD_ASPD);
                xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect(BaseStats.StatusEffectSource.BuffSPD_CSPD);
            }

            base.OnDestroy();
        }
    }
}

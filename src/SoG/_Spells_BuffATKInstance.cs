/*
 * Runs one attack buff on one player: it adds ATK and MATK multiplier status effects, counts
 * updates until the duration ends, and removes the effects on expiry, cancel or destruction. Stat
 * changes are made only when the local role is not a network client; clients still add the visual
 * watcher, count time and show notices. Recasting on a player who already has the buff goes
 * through Refresh on the existing instance rather than creating a second one. Refresh and cancel
 * reach clients as instructions 0 and 1. CastArbitrary is the entry for casting on oneself, and
 * Init builds an instance from four floats.
 */
using System;
using Microsoft.Xna.Framework;

namespace SoG
{
    public class _Spells_BuffATKInstance : ISpellInstance
    {
        public PlayerView xBuffedPlayer;
        public PlayerView xPlayerWhoCastTheBuff;
        /// <summary>
        /// Updates counted since spawn or the last refresh; it is compared with iDuration only
        /// outside the client role.
        /// </summary>
        public int iExistTimer;
        /// <summary>
        /// Multiplier given to both status effects; a refresh only ever raises it.
        /// </summary>
        public float fBuffPower;
        public int iDuration;
		public static _Spells_BuffATKInstance GetActiveInstanceOfPlayer( PlayerView xView )
		{
			// Returns the first instance whose buffed player is xView, or null if there is none.
			_Spells_BuffATKInstance inst = null;
			foreach( ISpellInstance s in Program.game.xEntityMaster.dixActiveSpellInstances.Values )
			{
				if( s is _Spells_BuffATKInstance && (s as _Spells_BuffATKInstance).xBuffedPlayer == xView )
				{
					return s as _Spells_BuffATKInstance;
				}
			}
			return inst;
		}
        public override void Init(InMessage msg, params float[] p_afInitFloats)
        {
            // Float order is caster number, target number, power, duration, the same order as the
            // last four arguments CastArbitrary passes when it creates an instance.
            Byte byOwnerNumber = (Byte)p_afInitFloats[0];
            Byte byTargetPlayerNumber = (Byte)p_afInitFloats[1];
            fBuffPower = p_afInitFloats[2];
            iDuration = (Int32)p_afInitFloats[3];
            xPlayerWhoCastTheBuff = Program.game._Player_GetPlayerViewByNumber( byOwnerNumber );
            xBuffedPlayer = Program.game._Player_GetPlayerViewByNumber( byTargetPlayerNumber );
            // If either player number resolves to no player, the instance is flagged for
            // destruction without applying any effect.
            if( xBuffedPlayer != null && xPlayerWhoCastTheBuff != null )
            {
                Spawn();
            }
            else
            {
                bToBeDestroyed = true;
            }
        }
        public void Spawn( bool bFromRefresh = false )
        {
            // The watcher is added on every call. Its flag is true only when the option equals 1,
            // this is not a refresh, and the local player is the caster or the target.
            Program.game._EntityMaster_AddWatcher( new Watchers.EmpowerEffectWatcher( xBuffedPlayer, ( Program.game.xOptions.iShowBuffIcons == 1 && 
                !bFromRefresh && 
                ( xPlayerWhoCastTheBuff == CAS.LocalPlayer || CAS.LocalPlayer == xBuffedPlayer ) ) ) 
                , true );
            // Both effects get the same duration and power; the client role skips this.
            if( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
            {
                xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect( BaseStats.StatusEffectSource.BuffATK_ATK,
                    new BaseStats.EBuffFloat( iDuration, fBuffPower, EquipmentInfo.StatEnum.ATKMultiplier, false ) , true );
                xBuffedPlayer.xEntity.xBaseStats.AddStatusEffect( BaseStats.StatusEffectSource.BuffATK_MATK,
                    new BaseStats.EBuffFloat( iDuration, fBuffPower, EquipmentInfo.StatEnum.MATKMultiplier, false ), true );
            }

        }
        public void Refresh( int iNewDuration, float fNewStrength, Byte byNewOwner )
        {
            xPlayerWhoCastTheBuff = Program.game._Player_GetPlayerViewByNumber( byNewOwner );
            iDuration = iNewDuration;
            // The count restarts at 0 with the new duration whether or not the strength is higher.
            iExistTimer = 0;
            // Only a stronger cast replaces the power. The old effects are removed first so Spawn
            // can add ones with the new value. A power of 0.2 refreshed with 0.15 keeps 0.2.
            if( fNewStrength > fBuffPower )
            {
                fBuffPower = fNewStrength;
                if( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
                {
                    xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect( BaseStats.StatusEffectSource.BuffATK_ATK );
                    xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect( BaseStats.StatusEffectSource.BuffATK_MATK );
                }
            }
            Spawn( true );


            // Sends fBuffPower rather than fNewStrength, so clients receive the kept maximum, 0.2
            // in the example above.
            SendClientInstruction( 0, new float[] { iNewDuration, fBuffPower, byNewOwner } );
        }
        public override void OnGameStateInterrupt( StateMaster.StateInterruptReason byInterruptType )
        {
        }

        public override void ClientUpdate()
        {
            base.ClientUpdate();
            // Clients run the same counter, but Update cancels only outside the client role, so a
            // client's copy ends through instruction 1.
            Update();
        }
        public override void InstructionsFromServer( Byte byInstructionID, params float[] afParams )
        {
            if( byInstructionID == 0 )
            {
                Refresh( (Int32)afParams[0], afParams[1], (Byte)afParams[2] );
            }
            else if( byInstructionID == 1 ) // CANCEL
            {
                Cancel();
            }
        }
        public override void Update()
        {
            // The timer does not advance during cutscenes, so cutscene time does not use up the
            // buff.
            if (Program.game.xCutsceneMaster.bInCutscene)
            {
                return;
            }
            if (bToBeDestroyed)
            {
                return;
            }
            iExistTimer++;
            if (xBuffedPlayer != null)
            {
                // Duration is counted in updates: with iDuration 600, the cancel happens on the
                // 600th counted update.
                if (iExistTimer >= iDuration && (CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client))
                {
                    Cancel();
                }
            }
            else
            {
                bToBeDestroyed = true;
            }
        }
        public void Cancel()
        {
            // Stats are removed first; then the instance is flagged, a notice is shown to a local
            // caster or target, and instruction 1 is sent.
            if( xBuffedPlayer != null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
            {
                xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect( BaseStats.StatusEffectSource.BuffATK_ATK );
                xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect( BaseStats.StatusEffectSource.BuffATK_MATK );
            }
            bToBeDestroyed = true;
            if( xPlayerWhoCastTheBuff == CAS.LocalPlayer || CAS.LocalPlayer == xBuffedPlayer )
            {
                ShowBuffExpiredNotice( xBuffedPlayer );
            }
            SendClientInstruction_ThroughCutscene( 1 );
        }
        /// <summary>
        /// Shows three notices above the player, but only when the buff icon option is above 0,
        /// whereas Spawn tests for exactly 1.
        /// </summary>
        public static void ShowBuffExpiredNotice( PlayerView xBuffedPlayer )
        {
            Microsoft.Xna.Framework.Graphics.Texture2D txAlert = RenderMaster.xLocalizedTextures.txNotice_BuffExpired;
            Microsoft.Xna.Framework.Graphics.Texture2D txBuffIcon = HudRenderComponent.txBuff_ATKUp;
            Microsoft.Xna.Framework.Graphics.Texture2D txBuffFrame = HudRenderComponent.txBufftimerFrame;
            if( Program.game.xOptions.iShowBuffIcons > 0 )
            {
                Program.GetTheGame().xSoundSystem.PlayCue("BuffDown", xBuffedPlayer.xEntity.xTransform );
                // Each call adds 40 to iBuffNoticeMos, and each notice's virtual height adds a
                // tenth of that value. With 40, the notices sit 104 above the player's height.
                xBuffedPlayer.xEntity.iBuffNoticeMos += 40;
                Int32 iFrameAdjust = 5;
                Microsoft.Xna.Framework.Graphics.Texture2D txToUse = HudRenderComponent.txBuffEndArrow;
				NoticeImage xNotice = Program.game._EffectMaster_AddEffect( new NoticeImage( xBuffedPlayer.xEntity.xTransform.v2Pos, txToUse,NoticeImage.ItemNoticeType.TreasureChest ) );
                xNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                // The arrow is offset right by half its width plus 2. The frame and the icon both
                // use an offset based on the icon's width, so they land on the same spot.
                xNotice.xRenderComponent.v2OffsetRenderPos.X = (txToUse.Width / 2) + 2;
                xNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 100 + (xBuffedPlayer.xEntity.iBuffNoticeMos / 10.0f);
                xNotice.fMoveSpeed = -2f;
                // Each notice lasts 30 frames with a move speed of -2, and its fade and finish
                // frames are pushed back by 5.
                xNotice.iFrameCount = 30;
                xNotice.iFadeFrame += iFrameAdjust;
                xNotice.iFinishFrame += iFrameAdjust;

                xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos, txBuffFrame, NoticeImage.ItemNoticeType.TreasureChest));
                xNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                xNotice.xRenderComponent.v2OffsetRenderPos.X = (-txBuffIcon.Width / 2) + 2;
                xNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 100 + (xBuffedPlayer.xEntity.iBuffNoticeMos / 10.0f);
                xNotice.fMoveSpeed = -2f;
                xNotice.iFrameCount = 30;
                xNotice.iFadeFrame += iFrameAdjust;
                xNotice.iFinishFrame += iFrameAdjust;

                xNotice = Program.game._EffectMaster_AddEffect(new NoticeImage(xBuffedPlayer.xEntity.xTransform.v2Pos, txBuffIcon, NoticeImage.ItemNoticeType.TreasureChest));
                xNotice.xRenderComponent.xTransform = xBuffedPlayer.xEntity.xTransform;
                xNotice.xRenderComponent.v2OffsetRenderPos.Y = -23;
                xNotice.xRenderComponent.v2OffsetRenderPos.X = (-txBuffIcon.Width / 2) + 2;
                xNotice.xRenderComponent.fVirtualHeight = xBuffedPlayer.xEntity.xRenderComponent.fVirtualHeight + 100 + (xBuffedPlayer.xEntity.iBuffNoticeMos / 10.0f) ;
                xNotice.fMoveSpeed = -2f;
                xNotice.iFrameCount = 30;
                xNotice.iFadeFrame += iFrameAdjust;
                xNotice.iFinishFrame += iFrameAdjust;
            }
        }

        public static void CastArbitrary( PlayerView xView, Int32 iDuration, Int32 iSpellLevel )
        {
            Int32 iLevel = iSpellLevel;
            // Percent values become a fraction: with base 20, per-level 5 and level 2, the
            // strength is (20 + 10) / 100 = 0.30.
            float fStrength = (SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffATK_BaseBuffInPct) +
                SpellVariable.Get(SpellVariable.Handle.Spells_Utility_BuffATK_PerLevelBuffInPct) * iLevel)/100.0f;
            // An active ATK effect with a matching instance leads to a refresh. If the effect is
            // active but no instance is found, a new instance is created below.
            if( ( xView.xEntity.xBaseStats.IsBuffActive( BaseStats.StatusEffectSource.BuffATK_ATK ) ) )
            {
                _Spells_BuffATKInstance xInstance = GetActiveInstanceOfPlayer(xView);
                if(xInstance != null)
				{
					xInstance.Refresh( iDuration, fStrength, xView.xEntity.byPlayerNumberOnServer );
					return;
				}
            }

            _Spells_BuffATKInstance xAttackBuff = Program.game._EntityMaster_AddSpellInstance( SpellCodex.SpellTypes._Utility_BuffATKsBuff,
                xView.xEntity, xView.xEntity.xTransform.v2Pos, true, xView.xEntity.byPlayerNumberOnServer,
                xView.xEntity.byPlayerNumberOnServer, fStrength, iDuration) as _Spells_BuffATKInstance;
            // These fields are set directly after creation because the player is both caster and
            // target. Creation here runs no Init (only a client's copy does), so Spawn is called
            // here to apply the effects.
            xAttackBuff.xBuffedPlayer = xView;
            xAttackBuff.xPlayerWhoCastTheBuff = xView;
            xAttackBuff.iPowerLevel = iLevel;
            xAttackBuff.iDuration = iDuration;
            xAttackBuff.fBuffPower = fStrength;
            xAttackBuff.Spawn();
        }
        public override void UpdatePosition()
        {
        }
        public override void OnDestroy()
        {
            if( Program.game.xLevelMaster.bUnloadingLevel )
            {
                if( xPlayerWhoCastTheBuff == CAS.LocalPlayer || CAS.LocalPlayer == xBuffedPlayer )
                {
                    Byte byOffset = 0;
                    // During a level unload, the worn-off timer is set to 25, plus 30 for each DEF
                    // or SPD worn-off notice still pending; with both pending it is 85.
                    if( xBuffedPlayer.xEntity.byShowDEFBuffWornOff > 0 )
                    {
                        byOffset += 30;
                    }
                    if( xBuffedPlayer.xEntity.byShowSPDBuffWornOff > 0 )
                    {
                        byOffset += 30;
                    }
                    xBuffedPlayer.xEntity.byShowATKBuffWornOff = (Byte)( 25 + byOffset );
                }
            }
            // The effects are removed here as well, so the stats lose the buff even when the
            // instance is destroyed without Cancel.
            if( xBuffedPlayer != null && CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client )
            {
                xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect( BaseStats.StatusEffectSource.BuffATK_ATK );
                xBuffedPlayer.xEntity.xBaseStats.RemoveStatusEffect( BaseStats.StatusEffectSource.BuffATK_MATK );
            }
            base.OnDestroy();
        }
    }
}

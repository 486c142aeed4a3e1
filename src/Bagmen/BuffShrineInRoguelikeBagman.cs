/*
 * Places a colored shrine statue in a roguelike room and grants its stat buff once a player walks
 * into it. The constructor picks statue and flame art from the buff kind. On the host, Update
 * checks player positions against a box around the shrine, and the first player inside runs
 * ApplyBuff and then sends instruction 0, so clients run ApplyBuff through OnInstruction.
 * ApplyBuff marks the room completed, so a later OnAdd in that room shows the used state without
 * text. After the buff is applied, Update emits flame particles instead of checking players.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using SoG;
using System;
using System.Linq;

namespace Bagmen {
	public class BuffShrineInRoguelikeBagman :Bagman {
		public BuffShrineInRoguelikeBagman( Microsoft.Xna.Framework.Vector2 v2ShrinePos, BaseStats.StatusEffectSource enBuff ) {
			this.v2ShrinePos = v2ShrinePos;
			// Box centered on the shrine, 120 wide and 60 tall: a shrine at (400, 300) covers x
			// 340 to 460 and y 270 to 330.
			this.recTriggerAt = new Rectangle((int)v2ShrinePos.X - 60, (int)v2ShrinePos.Y - 30, 120, 60);
			this.enBuff = enBuff;

			// Blue statue is the fallback for buff kinds not listed below, and enFlameType then
			// keeps its default value.
			SortedAnimated.SortedAnimatedEffects enShrineEffect = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Statue_Blue;
			if( enBuff == BaseStats.StatusEffectSource.ShrineBuffASPD_ASPD ){
				enShrineEffect = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Statue_Green;
				this.enFlameType = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_ParticleGreen;
			}else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffATK_ATK ){
				enShrineEffect = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Statue_Red;
				this.enFlameType = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_ParticleRed;
			} else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffEPReg ) {
				enShrineEffect = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Statue_Pink;
				this.enFlameType = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_ParticlePink;
			}else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffKnockback ){
				enShrineEffect = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Statue_Blue;
				this.enFlameType = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_ParticleBlue;
			}else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffMSPD ){
				enShrineEffect = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Statue_Green;
				this.enFlameType = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_ParticleGreen;
			}else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffShield ){
				enShrineEffect = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Statue_Blue;
				this.enFlameType = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_ParticleBlue;
			}else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffSRankHeal ){
				enShrineEffect = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Statue_Red;
				this.enFlameType = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_ParticleRed;
			}

			// The statue effect is kept so CreateEffect can switch its animation when the buff is
			// taken.
			xShrine = Program.game._EffectMaster_AddEffect( new SoG.SortedAnimated( v2ShrinePos, enShrineEffect ) );
	
		}
		public override void OnAdd() {
			// ApplyBuff sets the room's completed flag, so a completed room means the shrine was
			// already used: show the symbol and flames without floating text, and put the symbol
			// on animation 1.
			if( CAS.CurrentRoom.bCompleted ) {
				this.bBuffApplied = true;
				CreateEffect( false );
				if( this.xBuffMoso != null ){
					this.xBuffMoso.xRenderComponent.AsAnimated().SwitchAnimation(1);
				}
			}
		}
		public void CreateEffect( bool bWithText = true ) {
			// Starts as the damage text and the attack-speed symbol; a buff kind that matches none
			// of the branches keeps both.
			string strDesc = "ArcadeMode_BuffShrine_DamageBuff";

			SortedAnimated.SortedAnimatedEffects enBuffSymbol = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Symbol_AttackSpeed;
			if( enBuff == BaseStats.StatusEffectSource.ShrineBuffASPD_ASPD ) {
				enBuffSymbol = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Symbol_AttackSpeed;
				strDesc = "ArcadeMode_BuffShrine_SpeedBuff";
			} else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffATK_ATK ) {
				enBuffSymbol = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Symbol_Damage;
				strDesc = "ArcadeMode_BuffShrine_DamageBuff";
			} else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffEPReg ) {
				enBuffSymbol = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Symbol_EPReg;
				strDesc = "ArcadeMode_BuffShrine_EPRegBuff";
			} else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffKnockback ) {
				enBuffSymbol = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Symbol_Knockback;
				strDesc = "ArcadeMode_BuffShrine_KnockbackBuff";
			} else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffMSPD ) {
				enBuffSymbol = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Symbol_MoveSpeed;
				strDesc = "ArcadeMode_BuffShrine_MoveSpeedBuff";
			} else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffShield ) {
				enBuffSymbol = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Symbol_Shield;
				strDesc = "ArcadeMode_BuffShrine_ShieldBuff";
			} else if( enBuff == BaseStats.StatusEffectSource.ShrineBuffSRankHeal ) {
				enBuffSymbol = SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_BuffShrine_Symbol_SRankHeal;
				strDesc = "ArcadeMode_BuffShrine_SRankHealBuff";
			}
			this.xBuffMoso = Program.game._EffectMaster_AddEffect( new SortedAnimated( v2ShrinePos, enBuffSymbol ) );
			// Raises the symbol 42 units above the shrine position; its virtual height of -1
			// differs from the flame particles' value of 1.
			this.xBuffMoso.xRenderComponent.v2OffsetRenderPos.Y = -42f;
			this.xBuffMoso.xRenderComponent.fVirtualHeight = -1f;

			if( bWithText ) {
				// The text and statue animation 10 are only for the moment the buff is taken;
				// OnAdd passes false to skip them.
				xShrine.xRenderComponent.AsAnimated().SwitchAnimation(10);

				string strName					= CAS.GetLibraryText( "NoticesAndTips", strDesc );
				Microsoft.Xna.Framework.Graphics.SpriteFont fntList				= CAS.GetAppropriateFont( "NoticesAndTips", strDesc, FontManager.FontType.Bold8Spacing1 ); 
				// The text is localized from the NoticesAndTips library and floats 110 units above
				// the shrine.
				Watchers.ShowFloatingTextWatcher xFT		= Program.game._EntityMaster_AddWatcher( new Watchers.ShowFloatingTextWatcher( strName, fntList, v2ShrinePos + new Vector2( 0f, -110f ) ) ) as Watchers.ShowFloatingTextWatcher;
				xFT.iCounter = -32;
			
			}


		}
		public void ApplyBuff( ) {
			// Runs on the host from Update and on clients from OnInstruction, so every peer grants
			// the buff through this same call.
			Program.game._Player_ActivateShrineBuff( this.enBuff );
			CreateEffect();

			// Stored on the room, so re-entering it goes through the completed branch of OnAdd.
			CAS.CurrentRoom.bCompleted = true;

			this.bBuffApplied = true;
			Program.game.xSoundSystem.PlayInterfaceCue( "BuffShrine" );
		}
		public override void Update() {
			if( this.bBuffApplied ) {
				this.iParticleCounter++;
				if( this.iParticleCounter % 10 == 0 ) {
					// Offsets are relative to the shrine: x from -11 to 11 and y from -45 to -21,
					// a patch above the statue.
					Rectangle recFlame = new Rectangle( -6 - 5, -27 - 18, 12 + 10, 24 );
					var v2FlamePos = Utility.RandomizePositionInsideRectangle( recFlame, CAS.RandomInVisual );

					SortedAnimated sa = Program.game._EffectMaster_AddEffect( new SortedAnimated( v2ShrinePos, this.enFlameType ) );
					sa.xRenderComponent.v2OffsetRenderPos = v2FlamePos;
					sa.xRenderComponent.fVirtualHeight = 1f;
				}
			}else{
				// Only the host or a single-player game detects the touch; clients wait for
				// instruction 0.
				if( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client ) {
					foreach( var pv in Program.game.dixPlayers.Values ) {
						// Only the player's position point has to be inside the box, not the
						// player's whole body.
						if( this.recTriggerAt.Contains( Utility.Vector2ToPoint( pv.xEntity.xTransform.v2Pos ) ) ) {

							iCounter = 1;
							this.ApplyBuff();

							// OnInstruction answers instruction 0 with ApplyBuff. Returning here
							// keeps a second player in the same frame from triggering another
							// grant.
							this.SendNetworkInstruction( 0 );
							return;
						}
					}
				}
			
			}
		}
		public override void OnInstruction( byte byInstructionID, params float[] afParams ) {
			if( byInstructionID == 0 ) {
				this.ApplyBuff();
			}
		}
		public Rectangle recTriggerAt;
		public int iCounter;

		BaseStats.StatusEffectSource enBuff;

		public SortedAnimated xShrine;
		public SortedAnimated xBuffMoso;

		/// <summary>
		/// Set by ApplyBuff or OnAdd; it switches Update from checking players to spawning
		/// particles.
		/// </summary>
		public bool bBuffApplied = false;


		public Vector2 v2ShrinePos;
		public SortedAnimated.SortedAnimatedEffects enFlameType;

		/// <summary>
		/// Counts frames after the buff takes effect; only its remainder modulo 10 is used.
		/// </summary>
		public int iParticleCounter;

	}
}

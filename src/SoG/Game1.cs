/*
 * Reads binary level data from the Content folder and handles zone-specific state when a level
 * unloads. The waypoint loader builds path-finding nodes in one pass and links them in a second
 * pass. The sprite loader reads a header, then hands the same reader to the per-item loader, one
 * record per call. OnLevelUnload writes puzzle and housing state into session data keyed by the
 * current zone. The endgame method builds the bishop arena encounter.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using static SoG.PathFindingSystem;

using Behaviours;
using static SoG.LevelItem;
using LevelLoading;

namespace SoG
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Layout: Int32 identifier, Int32 count, then per waypoint a UInt16 id, two floats for
		/// position, a UInt16 connection count and that many UInt16 ids. A missing file returns
		/// without adding nodes.
		/// </summary>
		public void _LevelLoading_LoadElmevoWaypointFile( string sFileName, Vector2 v2TopLeft )
		{
			// The path is built from the working directory, not the executable's location.
			sFileName = Directory.GetCurrentDirectory() + "/Content/" + sFileName;
			if( File.Exists( sFileName ) == false ) return;

			FileStream fileStream = new FileStream( sFileName, FileMode.Open, FileAccess.Read );
			BinaryReader binReader = new BinaryReader( fileStream );

			// Read to move the stream past the header; its value is not checked.
			Int32 i32FileIdentifier = binReader.ReadInt32();

			Int32 i32WaypointCount = binReader.ReadInt32();
			Dictionary<PFNode, List<UInt16>> dicWaypointToConnectionEdges = new Dictionary<PFNode, List<UInt16>>();
			for( Int32 i = 0; i < i32WaypointCount; ++i )
			{
				UInt16 u16Enum = binReader.ReadUInt16();
				Vector2 v2WaypointPos = new Vector2( binReader.ReadSingle(), binReader.ReadSingle() );

				// File positions are relative, so v2TopLeft shifts the whole graph; for example
				// (10, 20) with top-left (100, 0) places the node at (110, 20).
				PFNode waypointNode = this.xLevelMaster.xPathFinding.AddNode( v2WaypointPos + v2TopLeft,
					null, u16Enum );
				dicWaypointToConnectionEdges[ waypointNode ] = new List<UInt16>();

				UInt16 u16ConnectionCount = binReader.ReadUInt16();
				for( Int32 parse = 0; parse < u16ConnectionCount; ++parse )
				{
					dicWaypointToConnectionEdges[ waypointNode ].Add( binReader.ReadUInt16() );
				}
			}

			binReader.Close();

			// Assign neighbours
			foreach( KeyValuePair< PFNode, List<UInt16> > pairs in dicWaypointToConnectionEdges )
			{
				// Linking happens only after every node exists, so a connection may name a
				// waypoint that appears later in the file. Each id must be a key in
				// dixNodeDictionary for the lookup to succeed.
				foreach( UInt16 u16Connection in pairs.Value )
				{
					pairs.Key.ToggleConnection( this.xLevelMaster.xPathFinding.dixNodeDictionary[ u16Connection ] );
				}
			}
		}

		/// <summary>
		/// Returns false with iAddDynamic = 0 when the file is missing; otherwise returns true
		/// after every item record is read.
		/// </summary>
		public bool _LevelLoading_LoadElmevoSpriteFile( string sFileName, bool bStaticOnly,
			Vector2 v2TopLeft, out Int32 iAddDynamic )
		{
			sFileName = Directory.GetCurrentDirectory() + "/Content/" + sFileName;
			// An out parameter must be assigned on every path, including the early return.
			iAddDynamic = 0;
			if( File.Exists( sFileName ) == false )
			{
				return false;
			}

			FileStream fileStream = new FileStream( sFileName, FileMode.Open, FileAccess.Read );
			BinaryReader binReader = new BinaryReader( fileStream );

			// Header
			Int32 i32FileIdentifier = binReader.ReadInt32();
			iAddDynamic = binReader.ReadInt32();
			// Read only to keep the stream aligned with the flag section.
			Int32 i32FlagCount = binReader.ReadInt32();

			Int32 i32LoadedFlags = binReader.ReadInt32();
			// Each flag entry is an Int32 id and a float; both are read and discarded to reach the
			// item section.
			for( Int32 i = 0; i < i32LoadedFlags; ++i )
			{
				Int32 i32FlagID = binReader.ReadInt32();
				float fValue = binReader.ReadSingle();
			}

			// Layers
			Int32 i32ItemCountToLoad = binReader.ReadInt32();
			for( Int32 i = 0; i < i32ItemCountToLoad; ++i )
			{
				// Each call consumes exactly one item record from the shared reader, so the count
				// must match the records that follow.
				_LevelLoading_LoadLevelItem( binReader, v2TopLeft, bStaticOnly );
			}
			binReader.Close();
			

			return true;
		}
		

		/// <summary>
		/// Record layout: Int32 type, two floats, a byte of SpriteEffects, a bool, an Int32
		/// collider index and a float, 22 bytes in all, read in that order.
		/// </summary>
		public void _LevelLoading_LoadLevelItem( BinaryReader br, Vector2 v2TopLeft, bool bStaticOnly )
		{
			LevelItem.ItemType enType = (LevelItem.ItemType)br.ReadInt32();
			Vector2 v2Position = new Vector2( br.ReadSingle(), br.ReadSingle() );
			SpriteEffects enSpriteEffect = (SpriteEffects)br.ReadByte();

			bool bCreateCollider = br.ReadBoolean();
			int iColliderIndex = br.ReadInt32();
			float fPrayerChance = br.ReadSingle();

			// A global override: -1 forces no collider, +1 forces one, and any other value keeps
			// the file's own flag.
			if( LevelLoading.Loader.iOverrideColliderCreationInLevelFileLoading == -1 )
			{
				bCreateCollider = false;
			}
			else if( LevelLoading.Loader.iOverrideColliderCreationInLevelFileLoading == +1 )
			{
				bCreateCollider = true;
			}

			// Hands the decoded values to the overload that takes them directly, with the position
			// offset by v2TopLeft.
			_LevelLoading_LoadLevelItem( enType, v2Position + v2TopLeft, enSpriteEffect,
				bCreateCollider, iColliderIndex, fPrayerChance, bStaticOnly );
		}
		

		/// <summary>
		/// Called before the current level is left; it stores state that later visits read back. It
		/// does nothing when no level is loaded.
		/// </summary>
		public void OnLevelUnload()
		{
			// Store data for particular cases
			if( this.xLevelMaster.xCurrentLevel == null ) return;
			if( this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.TimeTown_Map01 )
			{
				DynamicEnvironment puzzleStatue = this.xLevelMaster.dsxNamedEntities[ "pushstatue" ] as DynamicEnvironment;
				// Both flags are cleared first so at most one is set. X is tested before Y: a
				// statue at (700, 10800) sets only Puzzle2, one at (600, 10800) sets Puzzle1, and
				// one at (600, 10700) sets neither.
				xGameSessionData.henActiveFlags.Remove( FlagCodex.FlagID.Story_StatuePuzzle2 );
				xGameSessionData.henActiveFlags.Remove( FlagCodex.FlagID.Story_StatuePuzzle1 );
				if( puzzleStatue.xTransform.v2Pos.X > 698 )
				{
					xGameSessionData.henActiveFlags.Add( FlagCodex.FlagID.Story_StatuePuzzle2 );
				}
				else if( puzzleStatue.xTransform.v2Pos.Y > 10747 )
				{
					xGameSessionData.henActiveFlags.Add( FlagCodex.FlagID.Story_StatuePuzzle1 );
				}
			}
			else if( this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.TimeTown_Map02 )
			{
				Bagmen.TaiMing_Zone02 blockMaster =
					this._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_Zone02>();
				if( blockMaster != null )
				{
					if( xGameSessionData.henActiveFlags.Contains( FlagCodex.FlagID.UsedZone02Lever ) )
					{
						// With the lever used, every box moves down 30 before saving, so the
						// stored Y values include that shift.
						for( Int32 i = 0; i < blockMaster.lxFloatingBoxes.Count; ++i )
						{
							blockMaster.lxFloatingBoxes[ i ].xTransform.v2Pos.Y += 30;
						}
					}
					// Saving reads boxes 0 to 2, so at least three floating boxes must exist.
					if( CAS.IsDebugFlagSet_Release( "resetblocks" ) == false )
					{
						xGameSessionData.dsfArbitraryPersistentValues[ "w0x" ] = blockMaster.lxFloatingBoxes[ 0 ].xTransform.v2Pos.X;
						xGameSessionData.dsfArbitraryPersistentValues[ "w0y" ] = blockMaster.lxFloatingBoxes[ 0 ].xTransform.v2Pos.Y;
						xGameSessionData.dsfArbitraryPersistentValues[ "w1x" ] = blockMaster.lxFloatingBoxes[ 1 ].xTransform.v2Pos.X;
						xGameSessionData.dsfArbitraryPersistentValues[ "w1y" ] = blockMaster.lxFloatingBoxes[ 1 ].xTransform.v2Pos.Y;
						xGameSessionData.dsfArbitraryPersistentValues[ "w2x" ] = blockMaster.lxFloatingBoxes[ 2 ].xTransform.v2Pos.X;
						xGameSessionData.dsfArbitraryPersistentValues[ "w2y" ] = blockMaster.lxFloatingBoxes[ 2 ].xTransform.v2Pos.Y;
					}
					else
					{
						// Only the w0x key is removed, and toggling the set debug flag turns it
						// off, so this path runs once per setting of the flag.
						xGameSessionData.dsfArbitraryPersistentValues.Remove( "w0x" );
						CAS.ToggleDebugFlag( "resetblocks" );
					}
				}
			}
			else if( this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.TimeTown_PuzzleCave_FallingPuzzle )
			{
				Bagmen.TaiMing_Zone02_PuzzleMaster bm =
					this._EntityMaster_GetBagmanOfType<Bagmen.TaiMing_Zone02_PuzzleMaster>();
				if( bm != null )
				{
					// Five statue positions are stored as X/Y pairs under fixed short keys.
					xGameSessionData.dsfArbitraryPersistentValues[ "fBdgX" ] = bm.xStatueBridge.xTransform.v2Pos.X;
					xGameSessionData.dsfArbitraryPersistentValues[ "fBdgY" ] = bm.xStatueBridge.xTransform.v2Pos.Y;

					xGameSessionData.dsfArbitraryPersistentValues[ "fCatX" ] = bm.xStatueSingleButton.xTransform.v2Pos.X;
					xGameSessionData.dsfArbitraryPersistentValues[ "fCatY" ] = bm.xStatueSingleButton.xTransform.v2Pos.Y;

					xGameSessionData.dsfArbitraryPersistentValues[ "fPuzX" ] = bm.xStatueDoubleButton.xTransform.v2Pos.X;
					xGameSessionData.dsfArbitraryPersistentValues[ "fPuzY" ] = bm.xStatueDoubleButton.xTransform.v2Pos.Y;

					xGameSessionData.dsfArbitraryPersistentValues[ "fCheX" ] = bm.xStatueChest.xTransform.v2Pos.X;
					xGameSessionData.dsfArbitraryPersistentValues[ "fCheY" ] = bm.xStatueChest.xTransform.v2Pos.Y;

					xGameSessionData.dsfArbitraryPersistentValues[ "fHmrX" ] = bm.xStatueHammer.xTransform.v2Pos.X;
					xGameSessionData.dsfArbitraryPersistentValues[ "fHmrY" ] = bm.xStatueHammer.xTransform.v2Pos.Y;
				}
			}
			else if( this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.TimeTown_Map03_MimicCave )
			{
				// Reset auto music to indoors vol.
				this.xSoundSystem.bAutoSwitchIndoorVolume = true;
			}
			else if( this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_F2MessHall )
			{
				Program.game.xRenderMaster.xZoomControls.fScale = 1f;
			}
			else if( this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.GhostShip_F4OutOnDeck )
			{
				this.xRenderMaster.bDalbedexBattleRender = false;
			}
			else if( this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindArena01 )
			{
				// Both arena branches cancel any game-over zoning still pending for that level.
				this.xStateMaster.xGameOverControl.CancelGameOverZoning();
			}
			else if( this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.ArenaBossRefightBaseLevel )
			{
				this.xStateMaster.xGameOverControl.CancelGameOverZoning();
				this.xRenderMaster.bDalbedexBattleRender = false;

				// Clears the callback that the arena refight installs on the twilight control.
				this.xEntityMaster.xTwilightControl.funcRunInsteadOfEnter = null;
			}

			// A separate if, not part of the chain above, so it runs in either zone whatever
			// branch ran before.
			if( this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.RogueLike_NewArcadia ||
				this.xLevelMaster.xCurrentLevel.enZone == Level.ZoneEnum.EvergrindCity_Main )
			{
				// The local player's housing bagman has ID 100 plus the player's server number;
				// player 2 gives 102.
				Bagmen.HousingBagman hb = this._EntityMaster_GetBagmanOfIDAndType<Bagmen.HousingBagman>(
					(byte)( 100 + this.xLocalPlayer.xEntity.byPlayerNumberOnServer ) );
				if( hb != null )
				{
					// The menu is closed and items in the selection are returned before the house
					// is saved to slot 0.
					hb.OnExitWhileInMenu();
					hb.ReturnItemsInSelection();
					hb.SaveHouseTo( 0 );
				}
			}
		}


		/// <summary>
		/// Runs the extra setup only for the bishop battle arena; other zones are left untouched.
		/// </summary>
		public void _LevelLoading_DoStuff_EndGame( Level.ZoneEnum enLevel, bool bStaticOnly )
		{
			if( enLevel == Level.ZoneEnum.Endgame_BishopBattleArena )
			{
				// Clearing both dash-attack tables resets the bishop's attack bookkeeping for this
				// fight.
				this.xNetworkInfo.xServerHelper.lsTemporaryConnectGuards.Add( "bossphase" );
				BishopAI.dxiShieldedDashAttacks.Clear();
				BishopAI.dxiHitDashAttacks.Clear();
				Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add( "GameOverHintBBishop_GenericShield" );
				// Short-circuiting guards each later check. The upgrade tip is added when there is
				// no shield, the shield has no Def change, or its Def is below 400, for example
				// 350.
				if( this.xLocalPlayer.xEquipment.xShield == null ||
					this.xLocalPlayer.xEquipment.xShield.deniStatChanges.ContainsKey( EquipmentInfo.StatEnum.Def ) == false ||
					this.xLocalPlayer.xEquipment.xShield.deniStatChanges[ EquipmentInfo.StatEnum.Def ] < 400 )
				{
					Program.game.xStateMaster.xGameOverControl.lsPreferredTips.Add( "GameOverHintBBishop_BuyBetterShield" );
				}

				Bagmen.EndGame_BishopBattleBagman main =
					(Bagmen.EndGame_BishopBattleBagman)this._EntityMaster_AddBagman( new Bagmen.EndGame_BishopBattleBagman(), 0 );
				Enemy bishop = this._EntityMaster_AddEnemy( EnemyCodex.EnemyTypes.Boss_Bishop,
					new Vector2( -1000, 150),
					1, 0f, false, Enemy.SpawnEffectType.None );
				bishop.xBehaviour.recHomeRectangle = new Rectangle( 100, 131, 438, 179 );
				( bishop.xBehaviour as BishopAI ).iCounter = -120; // 2sec warmup

				// The bagman's pool is set up from the bishop before the NPC is added.
				main.InitBishopPool( bishop );
				NPC npc =
					this._EntityMaster_AddNPC( NPCCodex.NPCTypes.Halloween_Bishop, new Vector2( -1000, 100 ) );
				// The NPC is registered by type so it can be looked up later through
				// denxNamedEntities.
				this.xLevelMaster.denxNamedEntities[ NPCCodex.NPCTypes.Halloween_Bishop ] = npc;
				npc.xRenderComponent.SwitchAnimation( 130 );
				BossNameAppears.PreLoadIt( EnemyCodex.EnemyTypes.Boss_Bishop, Level.WorldRegion.NotLoaded );
				// Add returns false when BishBish was already set, as on a repeat visit: the fight
				// resumes at once with its music. On the first visit the bishop stays inactive and
				// the start cutscene plays on load.
				if( this.xGameSessionData.hsActiveStringFlags.Add( "BishBish" ) == false )
				{
					main.OnInstruction( 7, 0f );
					main.OnInstruction( 7, 1f );
					main.OnInstruction( 5 );
					xSoundSystem.QueueSong( "BishopBattle" );
				}
				else
				{
					bishop.xBehaviour.bActive = false;
					this.xLevelMaster.xZoningHelper.xCutsceneOnLoad =
						CutsceneLibrary.GetCutscene( CutsceneLibrary.CutsceneID._MainStory_EndGame_BishopBattleStart );
				}

				this.xGameSessionData.enSavePoint = SavePoint.SavePointID.TopOfPillar;

				// Reset all the player animations..
				foreach( PlayerView pv in this.dixPlayers.Values )
				{
					// IgnoreIfPlaying leaves players already in animation 0 unchanged.
					pv.xEntity.xRenderComponent.SwitchAnimation( 0,
						Animation.CancelOptions.IgnoreIfPlaying );
				}

				// Add overlay bushes
				this._LoadObject_LoadArbitraryStatic( "Bkg/Zone019_Endgame/BishopPlane/botbush_big",
					new Vector2( 223f, 314f), new Vector2( 17, 33 ), 0f);
				// Static overlay pieces in three sizes; each call gives a position, a second
				// vector and 0f.
				this._LoadObject_LoadArbitraryStatic( "Bkg/Zone019_Endgame/BishopPlane/botbush_small",
					new Vector2( 284f, 310f), new Vector2( 4, 9 ), 0f);
				this._LoadObject_LoadArbitraryStatic( "Bkg/Zone019_Endgame/BishopPlane/botbush_small",
					new Vector2( 438f, 293f), new Vector2( 4, 9 ), 0f);
				this._LoadObject_LoadArbitraryStatic( "Bkg/Zone019_Endgame/BishopPlane/botbush_medium",
					new Vector2( 317f, 306f), new Vector2( 9, 15 ), 0f);
				this._LoadObject_LoadArbitraryStatic( "Bkg/Zone019_Endgame/BishopPlane/botbush_medium",
					new Vector2( 416f, 301f), new Vector2( 9, 15 ), 0f);
			}
		}
	}
}

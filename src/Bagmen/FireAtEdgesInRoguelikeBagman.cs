/*
 * Rings a roguelike room with fire along its edges until the room's gates open. OnAdd picks a
 * rectangle from the room's spawn area or bounds and walks each side in steps. From each step it
 * moves a small collider outward until it meets static geometry, then stores one gas cloud spot
 * and a scatter of flame spots near the hit, and shows faint fire at every flame spot. Update
 * counts frames: from frame 60 it turns stored flame spots into burn effects, and at frame 80 the
 * host spawns gas clouds. Once the given OpenGatesAtRoomClear reports open, Update removes both
 * and stops.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using SoG;
using System;
using System.Collections.Generic;
using System.Linq;
using Watchers;

namespace Bagmen {
	public class FireAtEdgesInRoguelikeBagman : Bagman {
		public FireAtEdgesInRoguelikeBagman( OpenGatesAtRoomClear xRoomBag ) {
			this.xRoomBag = xRoomBag;
		}
		public override void OnAdd() {
			var room = CAS.CurrentRoom;
			var sess = CAS.RogueLikeSession;
			Rectangle recFire = room.recSpawnRectangle;
			// Grows the spawn rectangle by 15 upward and 15 downward: Y 100 with height 200
			// becomes Y 85 with height 230.
			recFire.Y -= 15;
			recFire.Height += 30;
			if( sess.enCurrentRegion == Level.WorldRegion.EverelmeVost || sess.enCurrentRegion == Level.WorldRegion.HalloweenForest || sess.enCurrentRegion == Level.WorldRegion.Winterland ) {
				// In these three regions the rectangle is shifted 30 units away from the side the
				// player entered through, chosen by the entry point number.
				if( Program.game.xLevelMaster.xZoningHelper.iEntryPoint == 3 ) {   // North
					recFire.Y += 30;
				} else if( Program.game.xLevelMaster.xZoningHelper.iEntryPoint == 4 ) { //East
					recFire.X -= 30;
				} else if( Program.game.xLevelMaster.xZoningHelper.iEntryPoint == 1 ) { // South
					recFire.Y -= 30;
				} else if( Program.game.xLevelMaster.xZoningHelper.iEntryPoint == 2 ) {
					recFire.X += 30;
				}
			}
			if( sess.enCurrentRegion == Level.WorldRegion.SeasonTemple || sess.enCurrentRegion == Level.WorldRegion.TimeTemple ) {
				// Temple regions use the room bounds instead, shrunk by 30 on each side.
				recFire = room.recBounds;
				recFire.X += 30;
				recFire.Width -= 60;
				recFire.Y += 30;
				recFire.Height -= 60;
			}


			Vector2 v2Center = Utility.PointToVector2( recFire.Center );

			// Edges 0 to 3 are top, right, bottom and left; each one starts at a corner and moves
			// right or down.
			for( int iEdge = 0; iEdge < 4; iEdge++ ) {
				int iSideWidth = recFire.Width;
				if( iEdge == 1 || iEdge == 3 ) {
					iSideWidth = recFire.Height;
				}
				int iSpacing = 10;

				Vector2 v2SideBegin, v2DeltaMove;
				if( iEdge == 0 ) {
					v2SideBegin = new Vector2( recFire.X, recFire.Y );
					v2DeltaMove = new Vector2( 1, 0 );
				} else if( iEdge == 1 ) {
					v2SideBegin = new Vector2( recFire.Right, recFire.Top );
					v2DeltaMove = new Vector2( 0, 1 );
				} else if( iEdge == 2 ) {
					v2SideBegin = new Vector2( recFire.Left, recFire.Bottom );
					v2DeltaMove = new Vector2( 1, 0 );
				} else {
					v2SideBegin = new Vector2( recFire.Left, recFire.Top );
					v2DeltaMove = new Vector2( 0, 1 );
				}

				// Samples every 10 units and clamps the last sample to the end of the side, so
				// each corner is covered: a side of 125 gives 0, 10, …, 120, 125. A side of 0
				// gives one sample. The loop ends only on the equality check at the bottom.
				for( int iDistance = 0; ; iDistance += iSpacing ) {
					if( iDistance > iSideWidth ) {
						iDistance = iSideWidth;
					}

					Vector2 v2EdgePos = v2SideBegin + v2DeltaMove * iDistance;

					// The direction runs from the rectangle center through the sample, so the rays
					// fan outward.
					Vector2 v2Direction = Utility.Normalize( v2EdgePos - v2Center );
					float fRange = 100f;


					Vector2 v2Start = v2EdgePos + v2Direction * 15f;
					// The probe has radius 7, starts 15 units beyond the edge, and is tested
					// against static layers 29 and 30.
					SphereCollider colBurn = new SphereCollider( 7f, Vector2.Zero, new TransformComponent( v2Start ), fRange );
					colBurn.ibitLayers = Utility.CreateIntMask( 30, 29 );
					float fStepSize = 5;
					List<Collider> lxCols = new List<Collider>();
					// Takes at most 100/5 = 20 steps of 5 units. It stops at the first overlap, or
					// ends about 100 units out if nothing is hit.
					for( int step = 0; step < fRange / fStepSize; step++ ) {
						if( Program.game._CollisionMaster_CheckVsStatic( colBurn, lxCols ) ) {
							break;
						}
						colBurn.xMountTransform.v2Pos += v2Direction * fStepSize;
					}
					// Pushes the probe out of each collider it overlaps, so it rests against the
					// wall rather than inside it.
					for( int i = 0; i < lxCols.Count; i++ ) {
						Vector2 v2Resolve = Program.game.xCollisionMaster.ResolveMovementCollision( colBurn, lxCols[i] );
						colBurn.xMountTransform.v2Pos += v2Resolve;
					}

					Vector2 v2BurnPos = colBurn.WorldPosition + v2Direction * 5f;

					
					// The burn center sits 10 units back from the probe toward the room (5 out,
					// then 15 in), and the gas cloud spot is 4 units farther out than that.
					Vector2 v2BurnCenter = v2BurnPos - v2Direction * 15f;
					this.lv2SpawnBurnAt.Add( v2BurnCenter + v2Direction * 4f );

					int iFlameSpacing = 10;
					float fRadius = 15f;

					// With radius 15 and spacing 10 this gives an edge of 30, 90 candidates and 3
					// per row. Rows 0 to 29 are tried, and only points within the radius are kept.
					int iBurnAreaEdge = (int)( fRadius * 2 );
					int iTotalFlames = iBurnAreaEdge * iBurnAreaEdge / iFlameSpacing;
					int iFlamesPerRow = iBurnAreaEdge / iFlameSpacing;
					 
					// Top-left corner of the candidate grid, moved down by 4.
					Vector2 v2Failure = v2BurnCenter - new Vector2( fRadius, fRadius ) + new Vector2( 0, 4);
					for( int iPos = 0; iPos < iTotalFlames; iPos++ ) {
						int iSuccInRow = iPos % iFlamesPerRow;
						int iRow = iPos / iFlamesPerRow;

						// Each candidate is its grid cell, minus half a cell, plus a random 0 to 9
						// offset on each axis, so the kept flames form an uneven disc.
						Vector2 v2Succ = v2Failure + new Vector2( iSuccInRow, iRow ) * iFlameSpacing - new Vector2( iFlameSpacing, iFlameSpacing ) / 2f + new Vector2( CAS.RandomInVisual.Next( iFlameSpacing ), CAS.RandomInVisual.Next( iFlameSpacing ) );

						if( Vector2.Distance( v2BurnCenter, v2Succ ) > fRadius ) {
							continue;
						}

						this.lv2SpawnFlamesAt.Add( v2Succ );
					}


					if( iDistance == iSideWidth ) {
						break;
					}
				}
			}

			// The fire shown right away is tinted red and starts at a random animation tick so
			// flames are out of step. Fade-in and fade-out watchers are attached to it.
			foreach( var v2Pos in lv2SpawnFlamesAt ) {
				var sa = Program.game._EffectMaster_AddEffect( new SortedAnimated( v2Pos, SortedAnimated.SortedAnimatedEffects.BurningFire01 ) );
				sa.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next( 200 );
				sa.xRenderComponent.cColor = Color.Red;


				Program.game._EntityMaster_AddWatcher( new FadeInRenderComponent( sa.xRenderComponent, 20, 0.5f, 0f, 0 ), false );
				Program.game._EntityMaster_AddWatcher( new FadeOutRenderComponent( sa.xRenderComponent, 40, 40, sa, 0.5f, 0f ), false );

			}

		}
		public override void Update() {

			// Once the bag is flagged it does nothing more, so the cleanup below runs only once.
			if( this.bToBeDestroyed ) {
				return;
			}

			if( this.xRoomBag.bOpened ) {

				// Only the host fills lxBurn, so on clients this loop has nothing to flag.
				foreach( var sgc in lxBurn ) {
					sgc.bToBeDestroyed = true;
				}

				foreach( var sa in lxFlames ) {
					// Burn effects fade out instead of vanishing, and each watcher gets a random
					// value from 0 to 39.
					Program.game._EntityMaster_AddWatcher( new FadeOutRenderComponent( sa.xRenderComponent, 15, CAS.RandomInVisual.Next( 40 ), sa, 1f, 0f ), false );
				}


				this.bToBeDestroyed = true;
				return;
			}


			int iCounterSpawnFlames = 60;
			int iCounterSpawnBurn = iCounterSpawnFlames + 20;

			this.iCounter++;



			// From frame 60, takes 6 random spots per frame and removes them from the list. Once 6
			// or fewer remain, no more are taken, so those last spots never get a burn effect.
			if( this.iCounter >= iCounterSpawnFlames && lv2SpawnFlamesAt.Count > 6 ) {
				
				for( int iNewFlame = 0; iNewFlame < 6; iNewFlame++ ) {
					int iIndex = CAS.RandomInVisual.Next( lv2SpawnFlamesAt.Count );
					var v2Pos = lv2SpawnFlamesAt[iIndex];
					lv2SpawnFlamesAt.RemoveAt( iIndex );
					var sae = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnA;
					// A roll of 0 keeps variant A, 2 picks B and 1 picks C.
					switch( CAS.RandomInVisual.Next( 3 ) ) {
						case 2:
							sae = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnB;
							break;
						case 1:
							sae = SortedAnimated.SortedAnimatedEffects._EnemyEffects_Boss_MimicB_MeteorGroundBurnC;
							break;
						default:
							break;
					}

					var sa = Program.game._EffectMaster_AddEffect( new SortedAnimated( v2Pos, sae ) );
					sa.xRenderComponent.AsAnimated().fPassedTicks = CAS.RandomInVisual.Next( 200 );

					// Each burn grows in through a scale watcher and is kept in lxFlames for the
					// fade-out when the gates open.
					Program.game._EntityMaster_AddWatcher( new ScaleInRenderComponent( sa.xRenderComponent, 6, 0f, 0, ScaleInRenderComponent.DimensionToScale.Both, 1f ), false );

					this.lxFlames.Add( sa );

				}
			}

			// Runs on exactly one frame, 20 frames after flames start.
			if( this.iCounter == iCounterSpawnBurn ) {

				if( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client ) {
					for( int iBurn = 0; iBurn < lv2SpawnBurnAt.Count; iBurn++ ) {
						var v2BurnPos = lv2SpawnBurnAt[iBurn];

						float fVelocity = 0f;
						float fVelocityMultiplier = 0f;
						int iDuration = 30000;
						float fRadius = 15f;
						// Density rises with the floor: floor 2 gives 32, and the first cloud
						// parameter becomes 32/4 = 8 after integer division.
						int iDensity = 20 + CAS.RogueLikeSession.iCurrentFloor * 6;
						_EnemySpells_GasCloud sgc = Program.game._EntityMaster_AddSpellInstance( SpellCodex.SpellTypes._EnemySpells_GasCloud, this, v2BurnPos, true, iDuration ) as _EnemySpells_GasCloud;
						// Each cloud has its network sync disabled; clients spawn no clouds at
						// all, because of the role check above.
						sgc.DisableNetwork();

						// Zero velocity and multiplier keep the cloud in place. iDestroyAt matches
						// the duration, so the cloud is removed at that time or when the gates
						// open and flag it.
						sgc.fVelocity			= fVelocity;
						sgc.fVelocityMultiplier = fVelocityMultiplier;
						sgc.iDestroyAt			= iDuration;
						(sgc.xAttackPhasePlayer.lxCurrentColliders[0] as SphereCollider).fRadius= fRadius;
						sgc.afCloudParameters	= new float[]{
							iDensity / 4,
							120f,
						};
						sgc.v2Direction = Utility.RandomizeVector2Direction( CAS.RandomInLogic );
						this.lxBurn.Add( sgc );
					}
				}
			}

			


		}

		public override void OnInstruction( byte byInstructionID, params float[] afParams ) {
			
		}

		/// <summary>
		/// Read every frame; its bOpened flag ends the fire.
		/// </summary>
		OpenGatesAtRoomClear xRoomBag;
		int iCounter;

		List<SortedAnimated> lxFlames = new List<SortedAnimated>();
		List<_EnemySpells_GasCloud> lxBurn = new List<_EnemySpells_GasCloud>();

		/// <summary>
		/// OnAdd fills both lists. Update drains lv2SpawnFlamesAt but only reads lv2SpawnBurnAt.
		/// </summary>
		List<Vector2> lv2SpawnFlamesAt = new List<Vector2>();
		List<Vector2> lv2SpawnBurnAt = new List<Vector2>();

	}
}

/*
 * Runs a roguelike room that holds a caged NPC: when any player comes within 100 units of the NPC,
 * it springs an enemy encounter and closes the room. Once the room's gate object reports opened
 * for at least 45 counts, it frees the NPC and plays a cage-break sequence. The constructor places
 * the front and back cage sprites, OnAdd registers a box collider on the cage, and Update drives
 * the release, a counter-based break timeline and the proximity check. Enemies are queued
 * beforehand through AddEnemyToEncounter. TrapTrigger runs locally on the non-client side and is
 * sent to peers as instruction 0, which OnInstruction replays.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SoG;

namespace Bagmen {
	public class CapturedNPCInRoguelikeBagman : Bagman {
		/// <summary>
		/// The caged NPC; its type picks which flags, quest updates and chat snippets are used, and
		/// it becomes interactable only on release.
		/// </summary>
		public NPC xNPC;
		/// <summary>
		/// Gate object for the room; TrapTrigger resets its bOpened and iCounter, and Update waits
		/// for bOpened with iOpenCounter of at least 45 before freeing the NPC.
		/// </summary>
		public OpenGatesAtEnemyClear xRoomBag;
		/// <summary>
		/// Enemies queued by AddEnemyToEncounter; they are spawned only inside TrapTrigger and only
		/// when this peer is not a network client.
		/// </summary>
		public List<EnemyTemplate> lxEnemiesToSpawn = new List<EnemyTemplate>();
		public SortedAnimated xCageFront;
		public SortedAnimated xCageBack;
		/// <summary>
		/// When null, TrapTrigger builds region-specific blockades; otherwise this collider and
		/// lv2ExitBlockades close the exit instead.
		/// </summary>
		public Collider colExitCollider;
		public List<Vector2> lv2ExitBlockades;
		public SortedAnimated.SortedAnimatedEffects enExitBlockadeEffect;
		public Collider colCageCollider;

		/// <summary>
		/// When true, the back cage sprite fades out over 8 at break tick 32.
		/// </summary>
		public bool bFrontEffectOnly;
		/// <summary>
		/// When true, the front sprite and every flying top-bar piece get fade-out watchers at
		/// break tick 32.
		/// </summary>
		public bool bFadeEffect;

		public bool bEncounterTriggered;
		public bool bNPCFreed;
		/// <summary>
		/// Zero while idle. It is set to 1 on release and incremented once per Update, so tick 32
		/// comes 31 updates after release and tick 40 comes 8 updates later. It keeps counting
		/// afterward with no further events.
		/// </summary>
		public int iCageBreakCounter;

		/// <summary>
		/// Plain record of one queued spawn: enemy type, world position and elite flag.
		/// </summary>
		public class EnemyTemplate {
			public EnemyCodex.EnemyTypes enType;
			public Vector2 v2SpawnPos;
			public bool bIsElite;

			public EnemyTemplate( EnemyCodex.EnemyTypes enType , Vector2 v2SpawnPos , bool bIsElite ) {
				this.enType = enType;
				this.v2SpawnPos = v2SpawnPos;
				this.bIsElite = bIsElite;
			}
		}

		/// <summary>
		/// Both cage sprites are created at the same v2CagePos and are registered as effects right
		/// away, before OnAdd runs.
		/// </summary>
		public CapturedNPCInRoguelikeBagman( NPC xNPC , OpenGatesAtEnemyClear xRoomBag , Vector2 v2CagePos , Collider colExitCollider , List<Vector2> lv2ExitBlockades , SortedAnimated.SortedAnimatedEffects enExitBlockadeEffect ) {
			this.xNPC = xNPC;
			this.xRoomBag = xRoomBag;
			this.colExitCollider = colExitCollider;
			this.lv2ExitBlockades = lv2ExitBlockades;
			this.enExitBlockadeEffect = enExitBlockadeEffect;

			xCageFront = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2CagePos, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_CageFront, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			xCageBack = Program.game._EffectMaster_AddEffect(new SortedAnimated(v2CagePos, SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_CageBack, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded));
			// The back sprite is the one of the two identically placed sprites whose virtual
			// height is lowered by 23.
			xCageBack.xRenderComponent.fVirtualHeight -= 23.0f;
		}

		public void AddEnemyToEncounter( EnemyCodex.EnemyTypes enType , Vector2 v2SpawnPos , bool bIsElite ) {
			lxEnemiesToSpawn.Add( new EnemyTemplate( enType , v2SpawnPos , bIsElite ) );
		}

		public override void OnAdd() {
			// 36 by 28 box shifted 12 up and bound to the front sprite's transform. It exists only
			// after OnAdd, which break tick 32 relies on when it deactivates it.
			colCageCollider = new BoxCollider( 36 , 28 , 0.0f , new Vector2( 0.0f , -12.0f ) , xCageFront.xTransform , 0.0f , null );
			Program.game.xCollisionMaster.RegisterStaticCollider( colCageCollider );
		}

		public override void Update() {
			// Fires once: bNPCFreed is set inside, so later updates skip this block even while the
			// gate stays open.
			if( bEncounterTriggered && xRoomBag.bOpened && !bNPCFreed && xRoomBag.iOpenCounter >= 45 ) {
				bNPCFreed = true;
				xCageFront.xRenderComponent.AsAnimated().SwitchAnimation( 1 );
				xCageBack.xRenderComponent.AsAnimated().SwitchAnimation( 1 );
				iCageBreakCounter = 1;
				// Clears the run-end flag list and then marks that a new NPC will appear after the
				// run.
				CAS.RogueLikeSession.lenFlagsToAddAtRunEnd.Clear();
				CAS.RogueLikeSession.bNewNPCWillAppearAfterRun = true;
				xNPC.bIsInteractable = true;

				// Replays skip the persistent flag and quest-log changes; the cage break and
				// interactability still happen.
				if( !CAS.RogueLikeSession.bInReplay ) {
					if( xNPC.enType == NPCCodex.NPCTypes.TaiMing_Tannie ) {
						Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add( (FlagCodex.FlagID)( 22819 ) );
						CAS.Flags.Add( (FlagCodex.FlagID)( 22819 ) );
						CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._DoStuff_SaveTannie , true );
					} else if( xNPC.enType == NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott ) {
						Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add( (FlagCodex.FlagID)( 22820 ) );
						CAS.Flags.Add( (FlagCodex.FlagID)( 22820 ) );
					} else if( xNPC.enType == NPCCodex.NPCTypes.Fields_LittleJohn ) {
						Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add( (FlagCodex.FlagID)( 22046 ) );
						CAS.Flags.Add( (FlagCodex.FlagID)( 22046 ) );
					} else if( xNPC.enType == NPCCodex.NPCTypes.Fae_Winato ) {
						Program.game.xGlobalData.WorldRelevantData.henActiveFlags.Add( (FlagCodex.FlagID)( 22822 ) );
						CAS.Flags.Add( (FlagCodex.FlagID)( 22822 ) );
						CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._DoStuff_SaveWinato , true );
					}
				}
			}

			// The quest update is shown on the NPC only until the trap is sprung; afterwards it is
			// cleared to None every update.
			if( !bEncounterTriggered ) {
				xNPC.enQuestUpdate = global::Quests.QuestCodex.QuestID._MainQuest_EvergrindCity_TheCollectorsExam;
			} else {
				xNPC.enQuestUpdate = Quests.QuestCodex.QuestID.None;
			}

			if( iCageBreakCounter > 0 ) {
				if( iCageBreakCounter == 32 ) {
					if( bFrontEffectOnly ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( xCageBack.xRenderComponent , 8 , 1.0f , 0.0f ) , true );
					}
				
					if( bFadeEffect ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( xCageFront.xRenderComponent , 70 , 20 , null , 1.0f , 0.0f ) , true );
					}

					// The cage stops blocking movement at the same tick its pieces fly off.
					colCageCollider.bIsActive = false;
				
					_Effect_MovingAnimatedWithCollision effCage;
			
					// Four top-bar pieces spawn at 16, 11, 6 and 1 units above the back cage. Each
					// flies in a random direction at a speed between 2 and 3, since 2 +
					// NextDouble() lies in [2, 3).
					effCage = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(
                       xCageBack.xTransform.v2Pos + new Vector2(0.0f, -16.0f),
                       SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_CageTopBar,
                       Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (2.0f + (float)CAS.RandomInVisual.NextDouble() * 1.0f),
                       100000, 10, 0.98f));

					effCage.xCollisionComponent.AddMovementCollider( new SphereCollider( 5.0f , Vector2.Zero , effCage.xTransform , 10.0f , effCage ) );
					// Ghost property on the movement colliders of each piece.
					effCage.xCollisionComponent.SetPropertyInGroup( CollisionComponent.ColliderGroup.Movement , CollisionComponent.ColliderProperty.Ghost );
					// Animation speed factor in [0.7, 1.2) for each piece, so the pieces do not
					// animate in step.
					effCage.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + 0.5f*(float)CAS.RandomInVisual.NextDouble();

					if( bFadeEffect ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( effCage.xRenderComponent , 90 , 12 , null , 1.0f , 0.0f ) , true );
					}

					effCage = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(
                       xCageBack.xTransform.v2Pos + new Vector2(0.0f, -11.0f),
                       SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_CageTopBar,
                       Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (2.0f + (float)CAS.RandomInVisual.NextDouble() * 1.0f),
                       100000, 10, 0.98f));

					effCage.xCollisionComponent.AddMovementCollider( new SphereCollider( 5.0f , Vector2.Zero , effCage.xTransform , 10.0f , effCage ) );
					effCage.xCollisionComponent.SetPropertyInGroup( CollisionComponent.ColliderGroup.Movement , CollisionComponent.ColliderProperty.Ghost );
					// The second and fourth pieces switch to animation 10, so the four pieces
					// alternate between two looks.
					effCage.xRenderComponent.AsAnimated().SwitchAnimation( 10 );
					effCage.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + 0.5f * (float)CAS.RandomInVisual.NextDouble();

					if( bFadeEffect ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( effCage.xRenderComponent , 90 , 12 , null , 1.0f , 0.0f ) , true );
					}

					effCage = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(
                       xCageBack.xTransform.v2Pos + new Vector2(0.0f, -6.0f),
                       SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_CageTopBar,
                       Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (2.0f + (float)CAS.RandomInVisual.NextDouble() * 1.0f),
                       100000, 10, 0.98f));

					effCage.xCollisionComponent.AddMovementCollider( new SphereCollider( 5.0f , Vector2.Zero , effCage.xTransform , 10.0f , effCage ) );
					effCage.xCollisionComponent.SetPropertyInGroup( CollisionComponent.ColliderGroup.Movement , CollisionComponent.ColliderProperty.Ghost );
					effCage.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + 0.5f * (float)CAS.RandomInVisual.NextDouble();

					if( bFadeEffect ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( effCage.xRenderComponent , 90 , 12 , null , 1.0f , 0.0f ) , true );
					}

					effCage = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimatedWithCollision(
                       xCageBack.xTransform.v2Pos + new Vector2(0.0f, -1.0f),
                       SortedAnimated.SortedAnimatedEffects._Unique_ArcadeMode_CageTopBar,
                       Utility.RandomizeVector2Direction(CAS.RandomInVisual) * (2.0f + (float)CAS.RandomInVisual.NextDouble() * 1.0f),
                       100000, 10, 0.98f));

					effCage.xCollisionComponent.AddMovementCollider( new SphereCollider( 5.0f , Vector2.Zero , effCage.xTransform , 10.0f , effCage ) );
					effCage.xCollisionComponent.SetPropertyInGroup( CollisionComponent.ColliderGroup.Movement , CollisionComponent.ColliderProperty.Ghost );
					effCage.xRenderComponent.AsAnimated().SwitchAnimation( 10 );
					effCage.xRenderComponent.AsAnimated().fAnimationTimeWarp = 0.7f + 0.5f * (float)CAS.RandomInVisual.NextDouble();

					if( bFadeEffect ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.FadeOutRenderComponent( effCage.xRenderComponent , 90 , 12 , null , 1.0f , 0.0f ) , true );
					}

					// Chat bubble from the freed NPC at its position; NPC types outside these four
					// get no bubble.
					if( xNPC.enType == NPCCodex.NPCTypes.TaiMing_Tannie ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryChatBubble( xNPC.xTransform.v2Pos , "ArcadeMotePrisonerRoomFreed_Tannie" , true , 120 , -1 , false , true , ChatbubbleRendercomponent.ChatTileSet.Regular , "DialogueSnippets" ) , true );
					} else if( xNPC.enType == NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryChatBubble( xNPC.xTransform.v2Pos , "ArcadeMotePrisonerRoomFreed_Pott" , true , 120 , -1 , false , true , ChatbubbleRendercomponent.ChatTileSet.Regular , "DialogueSnippets" ) , true );
					} else if( xNPC.enType == NPCCodex.NPCTypes.Fields_LittleJohn ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryChatBubble( xNPC.xTransform.v2Pos , "ArcadeMotePrisonerRoomFreed_LittleJ" , true , 120 , -1 , false , true , ChatbubbleRendercomponent.ChatTileSet.Regular , "DialogueSnippets" ) , true );
					} else if( xNPC.enType == NPCCodex.NPCTypes.Fae_Winato ) {
						Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryChatBubble( xNPC.xTransform.v2Pos , "ArcadeMotePrisonerRoomFreed_Winato" , true , 120 , -1 , false , true , ChatbubbleRendercomponent.ChatTileSet.Regular , "DialogueSnippets" ) , true );
					}
				} else if( iCageBreakCounter == 40 ) {
					// Smoke burst centred 6 units above the back cage. Four rectangles sit left,
					// above, right and below this point. For a middle of (100, 50), recLeft spans
					// x 44 to 63 and y 36 to 50, recUp spans x 86 to 117 and y 4 to 19, recRight
					// spans x 143 to 162, and recDown spans y 73 to 88.
					Vector2 v2Middle = xCageBack.xTransform.v2Pos + new Vector2( 0.0f , -6.0f );
					Rectangle recLeft = new Rectangle( (int)v2Middle.X - 56 , (int)v2Middle.Y - 14 , 19 , 14 );
					Rectangle recUp = new Rectangle( (int)v2Middle.X - 14 , (int)v2Middle.Y - 15 - 31 , 31 , 15 );
					Rectangle recRight = new Rectangle( (int)v2Middle.X + 23 + 20 , (int)v2Middle.Y - 14 , 19 , 14 );
					Rectangle recDown = new Rectangle( (int)v2Middle.X - 14 , (int)v2Middle.Y + 6 + 2 + 15 , 31 , 15 );

					List<Rectangle> lRecs = new List<Rectangle> { recLeft , recUp , recRight , recDown };

					// 7 rounds over 4 rectangles gives 28 smoke puffs in a single update.
					for( int i = 0 ; i < 7 ; i++ ) {
						for( int k = 0 ; k < lRecs.Count ; k++ ) {
							Vector2 v2RandomPosition = Utility.RandomizePositionInsideRectangle( lRecs[k] , CAS.RandomInVisual );
							// No rectangle contains the middle point, so the difference is never
							// zero and normalizing yields a real outward direction.
							Vector2 v2RandomDirection = Vector2.Normalize( v2RandomPosition - v2Middle );
							// Farther puffs move faster. A puff 50 units out gets 1 + 0.8 plus up
							// to 1.3, so its speed lies between 1.8 and 3.1.
							float fSpeed = Vector2.Distance( v2RandomPosition , v2Middle ) / 50.0f + 0.8f + 1.3f * (float)CAS.RandomInVisual.NextDouble();

							_Effect_MovingAnimated eff = Program.game._EffectMaster_AddEffect(new _Effect_MovingAnimated(
                                v2RandomPosition,
                                SortedAnimated.SortedAnimatedEffects.Particle_SmokeBig01,
                                v2RandomDirection * fSpeed,
                                48, 16,
                                0.92f,
                                RenderMaster.SubRenderLayer.Unregistered));
							// Lifts each puff 5 above the front cage sprite's virtual height,
							// added to the puff's own.
							eff.xRenderComponent.fVirtualHeight += xCageFront.xRenderComponent.fVirtualHeight + 5.0f;

							( eff.xRenderComponent as AnimatedRenderComponent ).fAnimationTimeWarp = 1.3f;
							// Random spin in [-0.25, 0.25).
							eff.fRotationMod = (float)CAS.RandomInVisual.NextDouble() * 0.5f - 0.25f;
							// Random scale in [0.7, 1.0).
							eff.xRenderComponent.fScale = 0.7f + 0.3f * (float)CAS.RandomInVisual.NextDouble();
						}
					}
				}

				iCageBreakCounter++;
			}

			// Clients stop here and never run the proximity check; they receive the trigger as
			// instruction 0 through OnInstruction.
			if( CAS.NetworkRole == NetworkHelperInterface.NetworkRole.Client ) {
				return;
			}

			bool bPlayersAreTooClose = false;

			// Any one player within 100 units of the NPC is enough to trigger the trap.
			foreach( PlayerView pv in Program.game.dixPlayers.Values ) {
				if( Vector2.Distance( pv.xEntity.xTransform.v2Pos , xNPC.xTransform.v2Pos ) < 100.0f ) {
					bPlayersAreTooClose = true;
				}
			}

			// bEncounterTriggered keeps this from repeating. The trigger runs locally first and is
			// then broadcast as instruction 0.
			if( bPlayersAreTooClose && !bEncounterTriggered ) {
				TrapTrigger();
				SendNetworkInstruction( 0 );
			}
		}

		/// <summary>
		/// Springs the trap: a chat bubble, then a reset of the gate object so the release
		/// condition in Update stays false until the gate opens again. It has no guard of its own,
		/// so each call spawns the queued enemies again.
		/// </summary>
		public void TrapTrigger() {
			if( xNPC.enType == NPCCodex.NPCTypes.TaiMing_Tannie ) {
				Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryChatBubble( xNPC.xTransform.v2Pos , "ArcadeMotePrisonerRoomTrapTriggered_Tannie" , true , 120 , -1 , false , true , ChatbubbleRendercomponent.ChatTileSet.Regular , "DialogueSnippets" ) , true );
			} else if( xNPC.enType == NPCCodex.NPCTypes.Evergrind_PotionBoy_Pott ) {
				Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryChatBubble( xNPC.xTransform.v2Pos , "ArcadeMotePrisonerRoomTrapTriggered_Pott" , true , 120 , -1 , false , true , ChatbubbleRendercomponent.ChatTileSet.Regular , "DialogueSnippets" ) , true );
			} else if( xNPC.enType == NPCCodex.NPCTypes.Fields_LittleJohn ) {
				Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryChatBubble( xNPC.xTransform.v2Pos , "ArcadeMotePrisonerRoomTrapTriggered_LittleJ" , true , 120 , -1 , false , true , ChatbubbleRendercomponent.ChatTileSet.Regular , "DialogueSnippets" ) , true );
			} else if( xNPC.enType == NPCCodex.NPCTypes.Fae_Winato ) {
				Program.game._EntityMaster_AddWatcher( new Watchers.ArbitraryChatBubble( xNPC.xTransform.v2Pos , "ArcadeMotePrisonerRoomTrapTriggered_Winato" , true , 120 , -1 , false , true , ChatbubbleRendercomponent.ChatTileSet.Regular , "DialogueSnippets" ) , true );
			}

			// Marks the encounter as started so Update stops re-triggering and clears the NPC's
			// quest update.
			bEncounterTriggered = true;
			xRoomBag.bOpened = false;
			xRoomBag.iCounter = 0;

			// Only the non-client side spawns enemies; a client running this through OnInstruction
			// still gets the bubble, flag and blockades.
			if( CAS.NetworkRole != NetworkHelperInterface.NetworkRole.Client ) {
				foreach( EnemyTemplate et in lxEnemiesToSpawn ) {
					Enemy e = Program.game._EntityMaster_AddEnemy( et.enType , et.v2SpawnPos , 1 , 0.0f , et.bIsElite , Enemy.SpawnEffectType.None );
					// Each spawned enemy is attached to the gate object.
					xRoomBag.AttachEnemy( e );

					// Rift crystals additionally get a reference to the gate object through their
					// behaviour.
					if( e.enType == EnemyCodex.EnemyTypes.RiftCrystal ) {
						( e.xBehaviour as Behaviours.RiftCrystalAI ).xBagMan = xRoomBag;
					}
				}
			}

			// Without an explicit exit collider, the current region picks the blockade builder.
			// Regions not listed below get no blockade at all.
			if( colExitCollider == null ) {
				int roomWidth = CAS.CurrentRoom.iRoomWidth;
				int roomHeight = CAS.CurrentRoom.iRoomHeight;

				if( CAS.RogueLikeSession.enCurrentRegion == Level.WorldRegion.EverelmeVost ||
					CAS.RogueLikeSession.enCurrentRegion == Level.WorldRegion.HalloweenForest ||
					CAS.RogueLikeSession.enCurrentRegion == Level.WorldRegion.Winterland ) {
					// Room bounds are centred on (320, 200). For a 400 by 300 room, top is 50,
					// left is 120, bottom is 350, right is 520, and the middle is (320, 200).
					int roomTop = 200 - roomHeight / 2;
					int roomLeft = 320 - roomWidth / 2;

					int roomBottom = roomTop + roomHeight;
					int roomRight = roomLeft + roomWidth;

					int roomMiddleX = ( roomLeft + roomRight ) / 2;
					int roomMiddleY = ( roomTop + roomBottom ) / 2;

					Program.game._RogueLike_CreateBlockades( xRoomBag , new RogueLikeMode.Room.DimensionHolder( roomMiddleX , roomMiddleY , roomBottom , roomTop , roomLeft , roomRight ) );
				} else if( CAS.RogueLikeSession.enCurrentRegion == Level.WorldRegion.PillarMountains ) {
					// The room's random seed taken modulo 4 here (8, 3 and 12 below) selects the
					// blockade variant, so a given room always picks the same one.
					Program.game._RogueLike_PillarMountainRocks( CAS.CurrentRoom.iRandSeed % 4 );
				} else if( CAS.RogueLikeSession.enCurrentRegion == Level.WorldRegion.FlyingFortress ) {
					Program.game._RogueLike_FlyingFortressForcefields( CAS.CurrentRoom.iRandSeed % 8 , xRoomBag );
				} else if( CAS.RogueLikeSession.enCurrentRegion == Level.WorldRegion.SeasonTemple ) {
					Program.game._RogueLike_SeasonChangeSpearBlockades( CAS.CurrentRoom.iRandSeed % 3 , xRoomBag );
				} else if( CAS.RogueLikeSession.enCurrentRegion == Level.WorldRegion.MtBloom ) {
					Program.game._RogueLike_CreateMtBloomBlockades( CAS.CurrentRoom.iRandSeed % 12 , xRoomBag );
				} else if( CAS.RogueLikeSession.enCurrentRegion == Level.WorldRegion.TimeTemple ) {
					Program.game._RogueLike_CreateTaiMingBlockades( xRoomBag );
				}
			} else {
				// The supplied exit collider joins the gate object, and a blockade effect is
				// spawned at each listed position and handed to it.
				xRoomBag.AddCollider( colExitCollider );

				foreach( Vector2 v2Blockade in this.lv2ExitBlockades ) {
					xRoomBag.AddBlockadeEffect(Program.game._EffectMaster_AddEffect(new SortedAnimated(v2Blockade, this.enExitBlockadeEffect, RenderMaster.SubRenderLayer.Unregistered, Level.WorldRegion.NotLoaded)));
				}
			}
		}

		/// <summary>
		/// Only instruction 0 is handled; it replays TrapTrigger on the receiving peer, and any
		/// other ID is ignored.
		/// </summary>
		public override void OnInstruction( byte byInstructionID , params float[] afParams ) {
			if( byInstructionID == 0 ) {
				TrapTrigger();
			}
		}
	}
}

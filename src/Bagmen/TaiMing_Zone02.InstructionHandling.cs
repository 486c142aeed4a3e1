/*
 * Runs the zone's numbered script steps, such as cutscene and story actions. Each step changes
 * story flags, quests, NPC placement, enemies, effects, sound or level triggers. OnInstruction
 * compares the ID with each value in turn, and the branches return at their end, so a call
 * normally runs one branch. IDs without a branch do nothing. Branches share state through fields
 * of this class, such as the worm battle entities, the ghost and rum bottle, the ball and the
 * shrine gate parts, and the rest of the class sets and reads these fields. ID 15 runs ID 24
 * itself, and IDs 28, 37 and 55 send themselves on when running as server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoG;

namespace Bagmen
{
	public partial class TaiMing_Zone02
	{
		/// <summary>
		/// afParams holds the step's arguments. Only IDs 2, 28, 34 and 55 read it, and they index
		/// it directly. The caller must supply enough values: three for ID 2, one for IDs 28 and
		/// 34, and two for ID 55.
		/// </summary>
		public override void OnInstruction( byte byInstructionID, params float[] afParams )
		{
			// IDs 0 and 1 hand off to this class's routines for raising and lowering the water.
			if ( byInstructionID == 0 )
			{
				RaiseWater(  );
				return;
			}
			
			if ( byInstructionID == 1 )
			{
				LowerWater(  );
				return;
			}
			
			if ( byInstructionID == 2 )
			{
				// Params arrive as floats, so the cast truncates afParams[0] to a ushort, and [1]
				// and [2] give the spawn position. For example, {3.9, 120, 340} spawns with
				// parameter 3 at (120, 340).
				ushort usParam = (ushort)afParams[ 0 ];
				Microsoft.Xna.Framework.Vector2 v2Pos = new Microsoft.Xna.Framework.Vector2( afParams[ 1 ], afParams[ 2 ] );
				SpawnNumberTwo( v2Pos, usParam );
				return;
			}
			
			if ( byInstructionID == 3 )
			{
				// IDs 3 and 4 behave the same: each only reruns the NPC quest check.
				SoG.Program.game._NPC_CheckForQuests(  );
				return;
			}
			
			if ( byInstructionID == 4 )
			{
				SoG.Program.game._NPC_CheckForQuests(  );
				return;
			}
			
			if ( byInstructionID == 5 )
			{
				// Sets the freed flag and stops the TaiMing_Igor NPC from turning to the player.
				// The named entity must exist and be an NPC for the property set to work.
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02MonkeysFreed );
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_Igor ] as SoG.NPC ).bLookAtPlayerAtInteraction = false;
				return;
			}
			
			if ( byInstructionID == 6 )
			{
				// This quest-offer sequence also appears in IDs 11 and 23. It gets the quest
				// instance, enters world dialogue, shows the accept popup for that quest, adds the
				// quest to the local player's log, and then reruns the NPC quest check so NPCs see
				// the new quest.
				Quests.Quest xQuest = Quests.QuestCodex.GetQuestInstance( Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle );
				SoG.Program.game._Dialogue_EnterWorldDialogue( "", false, "" );
				SoG.Program.game.xDialogueSystem.SetPopUpDialogue( new SoG.QuestAcceptRenderComponent( xQuest, SoG.CAS.GlobalContent ) );
				SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest( xQuest );
				SoG.Program.game._NPC_CheckForQuests(  );
				return;
			}
			
			if ( byInstructionID == 7 )
			{
				// Sets the flag and also sets bBranDiAwake. ID 29 sets only the field.
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02TalkToBranDi );
				bBranDiAwake = true;
				return;
			}
			
			if ( byInstructionID == 8 )
			{
				// Completes the talk objective and removes the ale item by setting its count to
				// zero. Objective 3 of the main arc is rewritten only when TheSecretsOfMana is
				// already completed, and then the main arc must be active. Otherwise no later ID
				// matches and the method ends.
				SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._TalkTo_BranDi, true );
				SoG.Program.game._NPC_CheckForQuests(  );
				SoG.CAS.LocalPlayer.xInventory.SetItemAmount( SoG.ItemCodex.ItemTypes._Special_ThousandYearAle, 0 );
				if ( SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum( Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana ) != null )
				{
					Quests.Quest xMainArc = SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum( Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc );
					// SetNewDescription takes two text keys. Both are the same here, while ID 10
					// passes a short key and a full key.
					xMainArc.lxObjectives[ 3 ].SetNewDescription( "AMatterOfTimeObjective03A", "AMatterOfTimeObjective03A" );
					SoG.Program.game.xHUD.SetQuestForUpdate( xMainArc );
					return;
				}
				
			}
			
			
			if ( byInstructionID == 9 )
			{
				// Marks the exploration objective done and reruns the NPC quest check.
				SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._DoStuff_ExploreTaiMing, true );
				SoG.Program.game._NPC_CheckForQuests(  );
				return;
			}
			
			if ( byInstructionID == 10 )
			{
				// This branch checks the main arc for null before it edits objective 3.
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02GottenHQQuests );
				SoG.Program.game._NPC_CheckForQuests(  );
				Quests.Quest xMainArc = SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum( Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc );
				if ( xMainArc != null )
				{
					xMainArc.lxObjectives[ 3 ].SetNewDescription( "AMatterOfTimeObjective03A2Short", "AMatterOfTimeObjective03A2" );
					SoG.Program.game.xHUD.SetQuestForUpdate( xMainArc );
					return;
				}
				
			}
			
			
			if ( byInstructionID == 11 )
			{
				Quests.Quest xQuest = Quests.QuestCodex.GetQuestInstance( Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheSecretsOfMana );
				SoG.Program.game._Dialogue_EnterWorldDialogue( "", false, "" );
				SoG.Program.game.xDialogueSystem.SetPopUpDialogue( new SoG.QuestAcceptRenderComponent( xQuest, SoG.CAS.GlobalContent ) );
				SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest( xQuest );
				SoG.Program.game._NPC_CheckForQuests(  );
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02TalkedToSizou );
				return;
			}
			
			
			if ( byInstructionID == 12 )
			{
				// After the objective update, the three quest-update markers are shown by setting
				// their alpha to 1.
				SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._DoStuff_ManasFood, true );
				SoG.Program.game._NPC_CheckForQuests(  );
				xDiaryPastQuestUpdate.xRenderComponent.fAlpha = 1f;
				xDiaryPresentQuestUpdate.xRenderComponent.fAlpha = 1f;
				xGraveQuestUpdate.xRenderComponent.fAlpha = 1f;
				return;
			}
			
			
			if ( byInstructionID == 13 )
			{
				// Pairs with ID 8. Each of the two branches checks whether the other quest is
				// completed, and only then applies the same objective 3 key. Whichever step runs
				// last after both are done updates the main arc.
				SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._TalkTo_Sizou, true );
				SoG.Program.game._NPC_CheckForQuests(  );
				if ( SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.FindCompletedQuestByEnum( Quests.QuestCodex.QuestID._MainQuest_TaiMing_TheThousandYearAle ) != null )
				{
					Quests.Quest xMainArc = SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum( Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc );
					xMainArc.lxObjectives[ 3 ].SetNewDescription( "AMatterOfTimeObjective03A", "AMatterOfTimeObjective03A" );
					SoG.Program.game.xHUD.SetQuestForUpdate( xMainArc );
					return;
				}
				
			}
			
			
			if ( byInstructionID == 14 )
			{
				// Starts the worm fight. It sets the fight and HQ-ruined flags and blocks
				// teleports under the "maskstrid" reason key, which ID 15 removes. It then
				// prepares the NPCs and swaps one phasing field for a trigger.
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02InWormFight );
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02HQRuined );
				SoG.Program.game.xLevelMaster.AddTeleportDisableReason( "maskstrid" );
				PrepareNPCsForWormBattle(  );
				SoG.LevelMaster xMaster = SoG.Program.game.xLevelMaster;
				SoG.Level.PhasingField xField = null;
				// The field is found by its bounds X coordinate. ID 15 repeats this lookup with
				// the same value, so the two lookups must stay in step.
				for ( int iIndex = 0; iIndex < xMaster.xCurrentLevel.lxPhasingFields.Count; iIndex++ )
				{
					if ( xMaster.xCurrentLevel.lxPhasingFields[ iIndex ].recAreaBounds.X == 12593 )
					{
						xField = xMaster.xCurrentLevel.lxPhasingFields[ iIndex ];
						break;
					}
					
				}
				
				if ( xField != null )
				{
					// The trigger takes over the field's area. It is built from the field's bounds
					// and the fight flag, checks against players, gathers friends and disables
					// itself once triggered. The field itself is switched off.
					SoG.GroundFlagTrigger xTrigger = new SoG.GroundFlagTrigger( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02InWormFight, 0, new SoG.BoxCollider( xField.recAreaBounds ), null, true );
					xTrigger.bCheckVsPlayers = true;
					xTrigger.bGatherFriends = true;
					xTrigger.bDisregardFlagOnClients = true;
					xTrigger.bDisableOnTrigger = true;
					xMaster.lxSceneTriggers.Add( xTrigger );
					xField.bIsActive = false;
				}
				
				RuinHQ(  );
				// Evergrind_Jacobina is placed at (-100, 0). ID 23 later puts her at (1070,
				// 10536).
				SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.Evergrind_Jacobina ].xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( -100f, 0f ) );
				return;
			}
			
			
			if ( byInstructionID == 15 )
			{
				// Ends the worm battle. It resets the slice counter, marks each large worm effect
				// that exists for destruction, and reactivates the Combat collider group on every
				// player entity.
				iMegaWormSlice = 0;
				if ( xMegaUltraWorm != null )
				{
					xMegaUltraWorm.bToBeDestroyed = true;
				}
				
				if ( xMegaUltraWormMidSlice != null )
				{
					xMegaUltraWormMidSlice.bToBeDestroyed = true;
				}
				
				if ( xMegaUltraWormTopSlice != null )
				{
					xMegaUltraWormTopSlice.bToBeDestroyed = true;
				}
				
				foreach ( SoG.PlayerView xPlayer in SoG.Program.game.dixPlayers.Values )
				{
					xPlayer.xEntity.xCollisionComponent.ActivateGroup( SoG.CollisionComponent.ColliderGroup.Combat );
				}
				
				// The in-fight flag is replaced by the defeated and turned-in flags. The teleport
				// block that ID 14 added under the same key is lifted.
				SoG.Program.game.xGameSessionData.henActiveFlags.Remove( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02InWormFight );
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02DefeatedGiantWorm );
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02TurnedInHQQuests );
				SoG.Program.game.xLevelMaster.RemoveTeleportDisableReason( "maskstrid" );
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_Faita ] as SoG.NPC ).ChangeColliderLayer( 2 );
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_Faita ] as SoG.NPC ).bLookAtPlayerAtInteraction = true;
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_CollectorASaya ] as SoG.NPC ).ChangeColliderLayer( 2 );
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_CollectorBShin ] as SoG.NPC ).ChangeColliderLayer( 2 );
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_CollectorBShin ] as SoG.NPC ).xRenderComponent.fVirtualHeight = 0f;
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_CollectorCKrono ] as SoG.NPC ).ChangeColliderLayer( 2 );
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.Evergrind_Guard03 ] as SoG.NPC ).ChangeColliderLayer( 2 );
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.Evergrind_Guard03 ] as SoG.NPC ).bLookAtPlayerAtInteraction = true;
				// Starts the present/past mix only when no mix song is playing, and then sets the
				// crossfade to 1.
				if ( !SoG.Program.game.xSoundSystem.bMixSongPlaying )
				{
					SoG.Program.game.xSoundSystem.PlayMixCues( "TaiMing_Present", "TaiMing_Past" );
					SoG.Program.game.xSoundSystem.fMixTrackCrossfade = 1f;
				}
				
				// Every role records the Valor objective and flag. Only roles other than Client
				// set the emblem item count to 1.
				SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfValor, true );
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02GotEmblemOfValor );
				SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum( Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc );
				if ( SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client )
				{
					SoG.CAS.LocalPlayer.xInventory.SetItemAmount( SoG.ItemCodex.ItemTypes._Special_EmblemOfValor, 1 );
				}
				
				SoG.LevelMaster xMaster = SoG.Program.game.xLevelMaster;
				SoG.Level.PhasingField xField = null;
				// Same lookup as in ID 14, this time turning the field back on. The field must be
				// present for the assignment after the loop.
				for ( int iIndex = 0; iIndex < xMaster.xCurrentLevel.lxPhasingFields.Count; iIndex++ )
				{
					if ( xMaster.xCurrentLevel.lxPhasingFields[ iIndex ].recAreaBounds.X == 12593 )
					{
						xField = xMaster.xCurrentLevel.lxPhasingFields[ iIndex ];
						break;
					}
					
				}
				
				xField.bIsActive = true;
				// If the Loyalty emblem flag is already set, ID 24 runs within this same call,
				// with an empty params array.
				if ( SoG.Program.game.xGameSessionData.henActiveFlags.Contains( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02GotEmblemOfLoyalty ) )
				{
					OnInstruction( 24 );
					return;
				}
				
				
				return;
			}
			
			
			
			if ( byInstructionID == 16 )
			{
				// Activates the worm stored by ID 17 or 19, so one of those must have run first.
				// The worm keeps updating during cutscenes, and eight spear fence effects are laid
				// in a row.
				xWORM1.xBehaviour.bActive = true;
				xWORM1.EnterBattle(  );
				xWORM1.bUpdateInCutscene = true;
				for ( int iFence = 0; iFence < 8; iFence++ )
				{
					// Fence x positions step by 11 from 934, so iFence 0 gives 934 and iFence 7
					// gives 1011, all at y 10534. Each effect is kept in lxWormBattleSpearFence.
					lxWormBattleSpearFence.Add( SoG.Program.game._EffectMaster_AddEffect( new SoG.SortedAnimated( new Microsoft.Xna.Framework.Vector2(934 + 11 * iFence, 10534f ), SoG.SortedAnimated.SortedAnimatedEffects._Blocks_SpearFence, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded ) ) );
				}
				
				return;
			}
			
			
			if ( byInstructionID == 17 )
			{
				// Spawns the giant worm under iWormAEnemyID and stores it in xWORM1. Its behaviour
				// stays inactive until ID 16, and the music mix cues are stopped.
				SoG.Boss xWorm = (SoG.Boss)SoG.Program.game._EntityMaster_AddEnemy( iWormAEnemyID, SoG.EnemyCodex.EnemyTypes.TimeTemple_GiantWorm, new Microsoft.Xna.Framework.Vector2( 1094f, 10590f ), SoG.Utility.CreateIntMask( 2 ), 0f, SoG.Enemy.SpawnEffectType.Absorb, false, false );
				// The home rectangle spans x 764 to 1178 and y 10527 to 10718, so it contains the
				// spawn point (1094, 10590).
				xWorm.xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle( 764, 10527, 414, 191 );
				xWorm.xRenderComponent.SwitchAnimation(100);
				xWorm.xHPRenderComponent.v2OffsetRenderPos = new Microsoft.Xna.Framework.Vector2( 0f, 6f );
				xWORM1 = xWorm;
				SetupWormBattle(  );
				bInWormBattle = true;
				xWORM1.xBehaviour.bActive = false;
				SoG.Program.game.xSoundSystem.StopMixCues(  );
				return;
			}
			
			
			if ( byInstructionID == 18 )
			{
				// Queues the boss song and adds a knockup watcher on the quest master's render
				// component. KintonInTheSea is the watcher's landing callback.
				SoG.Program.game.xSoundSystem.QueueSong( "BossBattle01" );
				SoG.NPC xQuestMaster = SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_QuestMaster ] as SoG.NPC;
				Watchers.ArbitraryRenderComponentKnockup xKnockup = new Watchers.ArbitraryRenderComponentKnockup( xQuestMaster.xRenderComponent, -5f, 0.13f, 0f, 5f, "Sprites/Monster/Temple/Marauder/Jump/Shadow" );
				xKnockup.delOnLanding = new SoG.Utility.BaseFunction( KintonInTheSea );
				SoG.Program.game._EntityMaster_AddWatcher( xKnockup, true );
				return;
			}
			
			
			if ( byInstructionID == 19 )
			{
				// Same spawn as ID 17, but it returns early when a worm is already stored, and it
				// starts with animation 3 instead of 100.
				if ( xWORM1 != null )
				{
					return;
				}
				
				SoG.Boss xWorm = (SoG.Boss)SoG.Program.game._EntityMaster_AddEnemy( iWormAEnemyID, SoG.EnemyCodex.EnemyTypes.TimeTemple_GiantWorm, new Microsoft.Xna.Framework.Vector2( 1094f, 10590f ), SoG.Utility.CreateIntMask( 2 ), 0f, SoG.Enemy.SpawnEffectType.Absorb, false, false );
				xWorm.xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle( 764, 10527, 414, 191 );
				xWorm.xRenderComponent.SwitchAnimation(3);
				xWorm.xHPRenderComponent.v2OffsetRenderPos = new Microsoft.Xna.Framework.Vector2( 0f, 6f );
				xWORM1 = xWorm;
				SetupWormBattle(  );
				bInWormBattle = true;
				xWORM1.xBehaviour.bActive = false;
				SoG.Program.game.xSoundSystem.StopMixCues(  );
				return;
			}
			
			
			if ( byInstructionID == 20 )
			{
				// Creates the large worm effect at (972, 10559) and keeps it in xMegaUltraWorm,
				// which IDs 15 and 22 later destroy.
				xMegaUltraWorm = SoG.Program.game._EffectMaster_AddEffect( new SoG.SortedAnimated( new Microsoft.Xna.Framework.Vector2( 972f, 10559f ), SoG.SortedAnimated.SortedAnimatedEffects._Unique_TaiMing_MegaThornWorm, SoG.RenderMaster.SubRenderLayer.Unregistered, SoG.Level.WorldRegion.NotLoaded ) );
				return;
			}
			
			
			if ( byInstructionID == 21 )
			{
				// Only raises bWaitingForWormSliceFun. Whatever acts on it reads the field
				// elsewhere.
				bWaitingForWormSliceFun = true;
				return;
			}
			
			
			if ( byInstructionID == 22 )
			{
				// Destroys the large worm effect and stops the idle sound that ID 38 started. Both
				// fields are set to null, so a repeat call finds nothing to act on.
				if ( xMegaUltraWorm != null )
				{
					xMegaUltraWorm.bToBeDestroyed = true;
					xMegaUltraWorm = null;
				}
				
				if ( xMegaUltraWormIdleSound != null )
				{
					xMegaUltraWormIdleSound.Stop(  );
					xMegaUltraWormIdleSound = null;
					return;
				}
				
				
				return;
			}
			
			
			
			if ( byInstructionID == 23 )
			{
				// Gives the map item, flags the crown search, and rewrites objective 5 of the main
				// arc, which must be active. It then reactivates the field whose target X is 6431,
				// moves NPCs, and offers the treasure quest.
				SoG.Program.game._Item_PickUp( SoG.ItemCodex.ItemTypes._TreasureMap_TaiMing_TessensMap, SoG.CAS.LocalPlayer, true );
				SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02CurrentlyLookingForCrown );
				Quests.Quest xMainArc = SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.FindActiveQuestByEnum( Quests.QuestCodex.QuestID._MainQuest_TimeTemple_MainArc );
				xMainArc.lxObjectives[ 5 ].SetNewDescription( "AMatterOfTimeObjective03C2", "AMatterOfTimeObjective03C2" );
				SoG.Program.game.xHUD.SetQuestForUpdate( xMainArc );
				SoG.LevelMaster xMaster = SoG.Program.game.xLevelMaster;
				for ( int iIndex = 0; iIndex < xMaster.xCurrentLevel.lxPhasingFields.Count; iIndex++ )
				{
					if ( xMaster.xCurrentLevel.lxPhasingFields[ iIndex ].v2TargetPosition.X == 6431f )
					{
						xMaster.xCurrentLevel.lxPhasingFields[ iIndex ].bIsActive = true;
						break;
					}
					
				}
				
				SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.Evergrind_Jacobina ].xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( 1070f, 10536f ) );
				// Five NPCs get fixed coordinates shifted by (0, 10000). For example, (778, 757)
				// becomes (778, 10757).
				Microsoft.Xna.Framework.Vector2 v2Offset = new Microsoft.Xna.Framework.Vector2( 0f, 10000f );
				SoG.NPC xNPC = SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_AccessoryJin ] as SoG.NPC;
				xNPC.xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( 778f, 757f ) + v2Offset );
				xNPC = ( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_Min ] as SoG.NPC );
				xNPC.xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( 838f, 756f ) + v2Offset );
				xNPC = ( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_Fisher ] as SoG.NPC );
				xNPC.xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( 896f, 754f ) + v2Offset );
				xNPC = ( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_Mundi ] as SoG.NPC );
				xNPC.xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( 671f, 640f ) + v2Offset );
				xNPC = ( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_Artifact_Shield ] as SoG.NPC );
				xNPC.xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( 689f, 624f ) + v2Offset );
				Quests.Quest xQuest = Quests.QuestCodex.GetQuestInstance( Quests.QuestCodex.QuestID._MainQuest_TaiMing_TreasureForAKing );
				SoG.Program.game._Dialogue_EnterWorldDialogue( "", false, "" );
				SoG.Program.game.xDialogueSystem.SetPopUpDialogue( new SoG.QuestAcceptRenderComponent( xQuest, SoG.CAS.GlobalContent ) );
				SoG.Program.game.xLocalPlayer.xJournalInfo.xQuestLog.AddQuest( xQuest );
				SoG.Program.game._NPC_CheckForQuests(  );
				return;
			}
			
			
			if ( byInstructionID == 24 )
			{
				// Places the two adult NPCs. It then swaps the field with target X 6431 for a
				// trigger carrying the Faith emblem flag. Unlike ID 14's trigger, this one also
				// runs on clients, and its hitbox layers are set to 2.
				SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_TessenAdult ].xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( 6305f, 206f ) );
				SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_ZhamlaAdult ].xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( 6365f, 206f ) );
				SoG.LevelMaster xMaster = SoG.Program.game.xLevelMaster;
				SoG.Level.PhasingField xField = null;
				for ( int iIndex = 0; iIndex < xMaster.xCurrentLevel.lxPhasingFields.Count; iIndex++ )
				{
					if ( xMaster.xCurrentLevel.lxPhasingFields[ iIndex ].v2TargetPosition.X == 6431f )
					{
						xField = xMaster.xCurrentLevel.lxPhasingFields[ iIndex ];
						break;
					}
					
				}
				
				if ( xField != null )
				{
					SoG.GroundFlagTrigger xTrigger = new SoG.GroundFlagTrigger( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02GotEmblemOfFaith, 0, new SoG.BoxCollider( xField.recAreaBounds ), null, true );
					xTrigger.bCheckVsPlayers = true;
					xTrigger.bGatherFriends = true;
					xTrigger.bDisregardFlagOnClients = true;
					xTrigger.bDisableOnTrigger = true;
					xTrigger.bRunOnClients = true;
					xMaster.lxSceneTriggers.Add( xTrigger );
					xTrigger.colHitbox.ibitLayers = 2;
					xField.bIsActive = false;
					return;
				}
				
				
				return;
			}
			
			
			
			if ( byInstructionID == 25 )
			{
				// Hands off to this class's cleanup for the worm battle.
				CleanupAfterWormBattle(  );
				return;
			}
			
			
			if ( byInstructionID == 26 )
			{
				// Same guarded mix start as in ID 15, but through QueueMixSong instead of
				// PlayMixCues.
				if ( !SoG.Program.game.xSoundSystem.bMixSongPlaying )
				{
					SoG.Program.game.xSoundSystem.QueueMixSong( "TaiMing_Present", "TaiMing_Past" );
					SoG.Program.game.xSoundSystem.fMixTrackCrossfade = 1f;
					return;
				}
				
				return;
			}
			
			
			// Gives the TaiMing_CollectorBShin NPC a new StaticBehaviour in place of its current
			// behaviour.
			if ( byInstructionID == 27 )
			{
				( SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.TaiMing_CollectorBShin ] as SoG.NPC ).xBehaviour = new Behaviours.StaticBehaviour(  );
				return;
			}
			
			
			if ( byInstructionID == 28 )
			{
				// afParams[0] picks the ball step. Value 0 restarts animation 100, but only while
				// the sadness counter is 0. Value 1 starts the sad state, resets the counter,
				// flags the lost ball and moves futuremiki. Value 2 moves the ball to (-100,
				// -100). Values 10 and 11 both give the plushie and remove one ball; 11 does so
				// only when not yet rewarded and shows no item-get watcher.
				if ( afParams[ 0 ] == 0f && iBallGirlSadnessCounter == 0 )
				{
					xBallGirl.xRenderComponent.SwitchAnimation(100, SoG.Animation.CancelOptions.RestartIfPlaying );
				}
				else if ( afParams[ 0 ] == 1f )
				{
					xBallGirl.xRenderComponent.SwitchAnimation(101, SoG.Animation.CancelOptions.RestartIfPlaying );
					iBallGirlSadnessState = 1;
					iBallGirlSadnessCounter = 0;
					SoG.Program.game.xGameSessionData.henActiveFlags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02MikiLostBall );
					// futuremiki is found through the string-keyed entity dictionary, not the
					// enum-keyed one used elsewhere.
					SoG.NPC xFutureMiki = SoG.Program.game.xLevelMaster.dsxNamedEntities[ "futuremiki" ] as SoG.NPC;
					xFutureMiki.xRenderComponent.SwitchAnimation(104);
					xFutureMiki.xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( 667f, 840f ) );
				}
				else if ( afParams[ 0 ] == 2f )
				{
					xBall.xTransform.v2Pos = new Microsoft.Xna.Framework.Vector2( -100f, -100f );
				}
				else if ( afParams[ 0 ] == 10f )
				{
					bMikiRewarded = true;
					SoG.Program.game._Item_PickUp( SoG.ItemCodex.ItemTypes._Misc_TaiMing_MikiPlushie, SoG.CAS.LocalPlayer, true );
					SoG.Program.game._Item_CreateItemGetWatcher( SoG.CAS.LocalPlayer, SoG.ItemCodex.ItemTypes._Misc_TaiMing_MikiPlushie, 120, 0, false );
					SoG.Program.game.xLocalPlayer.xInventory.RemoveItem( SoG.ItemCodex.ItemTypes._KeyItem_MikiBall, 1 );
				}
				else if ( afParams[ 0 ] == 11f && !bMikiRewarded )
				{
					bMikiRewarded = true;
					SoG.Program.game._Item_PickUp( SoG.ItemCodex.ItemTypes._Misc_TaiMing_MikiPlushie, SoG.CAS.LocalPlayer, true );
					SoG.Program.game.xLocalPlayer.xInventory.RemoveItem( SoG.ItemCodex.ItemTypes._KeyItem_MikiBall, 1 );
				}
				
				// Whichever step ran, a server sends the same ID and params on to clients.
				if ( SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server )
				{
					SendNetworkInstruction( byInstructionID, afParams );
					return;
				}
				
				return;
			}
			
			
			if ( byInstructionID == 29 )
			{
				// Sets only the field. ID 7 also adds the story flag.
				bBranDiAwake = true;
				return;
			}
			
			
			if ( byInstructionID == 30 )
			{
				// Only non-client roles spawn enemies, and the cutscene instantiation switch is on
				// around the spawns and off afterwards. One Echo always spawns. Two Moss spawn
				// only when the difficulty setting is above 0, and both get the same home
				// rectangle.
				if ( SoG.CAS.NetworkRole != SoG.NetworkHelperInterface.NetworkRole.Client )
				{
					SoG.ServerHelper.SendEnemyInstantiationThroughCutscene = true;
					SoG.Program.game._EntityMaster_AddEnemy( SoG.EnemyCodex.EnemyTypes.TimeTemple_Echo, new Microsoft.Xna.Framework.Vector2( 304f, 268f ), 2, 0f, true, SoG.Enemy.SpawnEffectType.Default );
					if ( SoG.CAS.DifficultySetting > 0 )
					{
						SoG.Program.game._EntityMaster_AddEnemy( SoG.EnemyCodex.EnemyTypes.TimeTemple_Moss, new Microsoft.Xna.Framework.Vector2( 265f, 367f ), 2, 0f, false, SoG.Enemy.SpawnEffectType.Default ).xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle( 126, 179, 336, 298 );
						SoG.Program.game._EntityMaster_AddEnemy( SoG.EnemyCodex.EnemyTypes.TimeTemple_Moss, new Microsoft.Xna.Framework.Vector2( 430f, 378f ), 2, 0f, false, SoG.Enemy.SpawnEffectType.Default ).xBehaviour.recHomeRectangle = new Microsoft.Xna.Framework.Rectangle( 126, 179, 336, 298 );
					}
					
					SoG.ServerHelper.SendEnemyInstantiationThroughCutscene = false;
				}
				
				// Every role, clients included, records entry point 4 on the current level.
				SoG.Program.game.xLevelMaster.xCurrentLevel.byUsedEntryPoint = 4;
				return;
			}
			
			
			
			if ( byInstructionID == 31 )
			{
				// Completes the Tessen talk objective and blocks teleports under "tessen", which
				// ID 32 lifts. The Faith emblem is given only when the player holds none, so a
				// repeat call adds no second copy. Then the flag and objective are set.
				SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._TalkTo_Tessen, true );
				SoG.Program.game.xLevelMaster.AddTeleportDisableReason( "tessen" );
				if ( SoG.CAS.LocalPlayer.xInventory.GetAmount( SoG.ItemCodex.ItemTypes._Special_EmblemOfFaith ) == 0 )
				{
					SoG.Program.game._Item_PickUp( SoG.ItemCodex.ItemTypes._Special_EmblemOfFaith, SoG.CAS.LocalPlayer, true );
				}
				
				SoG.CAS.Flags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02GotEmblemOfFaith );
				SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfFaith, true );
				SoG.LevelMaster xMaster = SoG.Program.game.xLevelMaster;
				SoG.Level.PhasingField xField = null;
				for ( int iIndex = 0; iIndex < xMaster.xCurrentLevel.lxPhasingFields.Count; iIndex++ )
				{
					if ( xMaster.xCurrentLevel.lxPhasingFields[ iIndex ].v2TargetPosition.X == 239f )
					{
						xField = xMaster.xCurrentLevel.lxPhasingFields[ iIndex ];
						break;
					}
					
				}
				
				// The field with target X 239 is replaced by a trigger carrying the left-town
				// flag, with hitbox layers set to 1.
				if ( xField != null )
				{
					SoG.GroundFlagTrigger xTrigger = new SoG.GroundFlagTrigger( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02ZhamlaLeftTown, 0, new SoG.BoxCollider( xField.recAreaBounds ), null, true );
					xTrigger.bCheckVsPlayers = true;
					xTrigger.bGatherFriends = true;
					xTrigger.bDisregardFlagOnClients = true;
					xTrigger.bDisableOnTrigger = true;
					xMaster.lxSceneTriggers.Add( xTrigger );
					xTrigger.colHitbox.ibitLayers = 1;
					xField.bIsActive = false;
					return;
				}
				
				return;
			}
			
			
			if ( byInstructionID == 32 )
			{
				// Undoes ID 31: it lifts the "tessen" teleport block and reactivates the same
				// field.
				SoG.Program.game.xLevelMaster.RemoveTeleportDisableReason( "tessen" );
				SoG.LevelMaster xMaster = SoG.Program.game.xLevelMaster;
				for ( int iIndex = 0; iIndex < xMaster.xCurrentLevel.lxPhasingFields.Count; iIndex++ )
				{
					if ( xMaster.xCurrentLevel.lxPhasingFields[ iIndex ].v2TargetPosition.X == 239f )
					{
						xMaster.xCurrentLevel.lxPhasingFields[ iIndex ].bIsActive = true;
						break;
					}
					
				}
				
				SoG.Program.game._NPC_CheckForQuests(  );
				return;
			}
			
			
			
			if ( byInstructionID == 33 )
			{
				// Grants Faith emblem progress without ID 31's teleport block or trigger. The item
				// is still given only at count zero.
				SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfFaith, true );
				SoG.CAS.Flags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02GotEmblemOfFaith );
				if ( SoG.CAS.LocalPlayer.xInventory.GetAmount( SoG.ItemCodex.ItemTypes._Special_EmblemOfFaith ) == 0 )
				{
					SoG.Program.game._Item_PickUp( SoG.ItemCodex.ItemTypes._Special_EmblemOfFaith, SoG.CAS.LocalPlayer, true );
					return;
				}
				
				return;
			}
			
			
			
			if ( byInstructionID == 34 )
			{
				// afParams[0] picks the gate step. Values 0 and 1 set the blue or green emblem to
				// animation 1 and clear Valor or Loyalty. Value 2 sets all three emblems to
				// animation 1. Value 3 resets the emblems to 0 and sets the gate to 1. Values 10
				// and 11 set blue or green to 2. Other values do nothing.
				if ( afParams[ 0 ] == 0f )
				{
					xInnerShrineGate_EmblemBlue.xRenderComponent.AsAnimated(  ).SwitchAnimation(1);
					SoG.CAS.LocalPlayer.xInventory.SetItemAmount( SoG.ItemCodex.ItemTypes._Special_EmblemOfValor, 0 );
					return;
				}
				
				
				if ( afParams[ 0 ] == 1f )
				{
					xInnerShrineGate_EmblemGreen.xRenderComponent.AsAnimated(  ).SwitchAnimation(1);
					SoG.CAS.LocalPlayer.xInventory.SetItemAmount( SoG.ItemCodex.ItemTypes._Special_EmblemOfLoyalty, 0 );
					return;
				}
				
				
				if ( afParams[ 0 ] == 2f )
				{
					xInnerShrineGate_EmblemRed.xRenderComponent.AsAnimated(  ).SwitchAnimation(1);
					xInnerShrineGate_EmblemGreen.xRenderComponent.AsAnimated(  ).SwitchAnimation(1);
					xInnerShrineGate_EmblemBlue.xRenderComponent.AsAnimated(  ).SwitchAnimation(1);
					return;
				}
				
				
				if ( afParams[ 0 ] == 3f )
				{
					xInnerShrineGate_EmblemRed.xRenderComponent.AsAnimated(  ).SwitchAnimation(0);
					xInnerShrineGate_EmblemGreen.xRenderComponent.AsAnimated(  ).SwitchAnimation(0);
					xInnerShrineGate_EmblemBlue.xRenderComponent.AsAnimated(  ).SwitchAnimation(0);
					xInnerShrineGate.xRenderComponent.AsAnimated(  ).SwitchAnimation(1);
					return;
				}
				
				
				if ( afParams[ 0 ] == 10f )
				{
					xInnerShrineGate_EmblemBlue.xRenderComponent.AsAnimated(  ).SwitchAnimation(2);
					return;
				}
				
				
				if ( afParams[ 0 ] == 11f )
				{
					xInnerShrineGate_EmblemGreen.xRenderComponent.AsAnimated(  ).SwitchAnimation(2);
					return;
				}
				
				
				if ( afParams[ 0 ] == 12f )
				{
					// Last step: clears all three emblem items, resets the emblem sprites, plays
					// gate animation 2, sets the opened flag, sets the door trigger's sub flag to
					// 2 and turns off the gate collider.
					SoG.CAS.LocalPlayer.xInventory.SetItemAmount( SoG.ItemCodex.ItemTypes._Special_EmblemOfValor, 0 );
					SoG.CAS.LocalPlayer.xInventory.SetItemAmount( SoG.ItemCodex.ItemTypes._Special_EmblemOfFaith, 0 );
					SoG.CAS.LocalPlayer.xInventory.SetItemAmount( SoG.ItemCodex.ItemTypes._Special_EmblemOfLoyalty, 0 );
					xInnerShrineGate_EmblemRed.xRenderComponent.AsAnimated(  ).SwitchAnimation(0);
					xInnerShrineGate_EmblemBlue.xRenderComponent.AsAnimated(  ).SwitchAnimation(0);
					xInnerShrineGate_EmblemGreen.xRenderComponent.AsAnimated(  ).SwitchAnimation(0);
					xInnerShrineGate.xRenderComponent.AsAnimated(  ).SwitchAnimation(2);
					SoG.CAS.Flags.Add( SoG.FlagCodex.FlagID._MainStory_TimeTemple_Zone02InnerShrineGateOpened );
					xDoorInteractionTrigger.bySubFlag = 2;
					colInnerShrineGate.bIsActive = false;
					return;
				}
				
				
				return;
			}
			
			
			
			if ( byInstructionID == 35 )
			{
				// Ten smoke particles go in each of two adjoining 28 by 7 rectangles, x 578 to 605
				// and x 606 to 633, both at y 450. Each gets a y velocity of 0.2 plus up to 0.5
				// from the visual random source, so a draw of 0.4 gives 0.4.
				Microsoft.Xna.Framework.Rectangle recArea = new Microsoft.Xna.Framework.Rectangle( 578, 450, 28, 7 );
				for ( int iSmoke = 0; iSmoke < 10; iSmoke++ )
				{
					SoG.Program.game._EffectMaster_AddEffect( new SoG._Effect_MovingAnimated( SoG.Utility.RandomizePositionInsideRectangle( recArea, SoG.CAS.RandomInVisual ), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite, new Microsoft.Xna.Framework.Vector2( 0f, 0.2f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.5f ), 40, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered ) );
				}
				
				recArea = new Microsoft.Xna.Framework.Rectangle( 606, 450, 28, 7 );
				for ( int iSmoke = 0; iSmoke < 10; iSmoke++ )
				{
					SoG.Program.game._EffectMaster_AddEffect( new SoG._Effect_MovingAnimated( SoG.Utility.RandomizePositionInsideRectangle( recArea, SoG.CAS.RandomInVisual ), SoG.SortedAnimated.SortedAnimatedEffects.Particle_SoftSmokeWhite, new Microsoft.Xna.Framework.Vector2( 0f, 0.2f + (float)SoG.CAS.RandomInVisual.NextDouble() * 0.5f ), 40, 10, 1f, SoG.RenderMaster.SubRenderLayer.Unregistered ) );
				}
				
				return;
			}
			
			
			
			if ( byInstructionID == 36 )
			{
				SoG.CAS.LocalPlayer.xJournalInfo.xQuestLog.UpdateCheck_SpecialCondition( Quests.Objective_SpecialObjective.UniqueID._DoStuff_FindEmblemOfLoyalty, true );
				return;
			}
			
			
			if ( byInstructionID == 37 )
			{
				// The counter starts at 1, and clients add their frame delay. With a delay of 3, a
				// client starts at 4. A server sends the ID on.
				iWormSecondBossNameCounter = 1;
				if ( SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Client )
				{
					iWormSecondBossNameCounter += SoG.CAS.ClientDelayInFrames;
				}
				
				if ( SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server )
				{
					SendNetworkInstruction(37);
				}
				
				return;
			}
			
			
			
			if ( byInstructionID == 38 )
			{
				// Keeps the trackable cue in a field so that ID 22 can stop it.
				xMegaUltraWormIdleSound = SoG.Program.game.xSoundSystem.PlayTrackableInterfaceCue( "MatriarchIdle" );
				return;
			}
			
			
			if ( byInstructionID == 39 )
			{
				SecondWormRumbleSoundStart(  );
				return;
			}
			
			
			if ( byInstructionID == 40 )
			{
				// ID 40 sets the counter to 1 and ID 41 sets it to -1. This method only writes it.
				iCloseRiftCounter = 1;
				return;
			}
			
			
			if ( byInstructionID == 41 )
			{
				iCloseRiftCounter = -1;
				return;
			}
			
			
			
			if ( byInstructionID == 50 )
			{
				// Sets the ghost state to 10 and builds a bottle with two animations: 0 loops and
				// 1 clamps. The bottle starts at the ghost's position with its ticks one behind
				// the ghost's. One Update applies these ticks before the bottle is added as an
				// effect.
				iGhostBranDiState = 10;
				iGhostBranDiCounter = 0;
				System.Collections.Generic.Dictionary<ushort, SoG.Animation> denxAnimations = new System.Collections.Generic.Dictionary<ushort, SoG.Animation>(  );
				denxAnimations[ 0 ] = new SoG.Animation( 0, 0, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>( "Sprites/NPC/Tai Ming/Zone 2/Brandy Man/Ghost/RightBottleOnly" ), new Microsoft.Xna.Framework.Vector2( 12f, 45f ), 4, 18, 34, 49, 0, 0, 24, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false );
				denxAnimations[ 1 ] = new SoG.Animation( 1, 0, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>( "Sprites/NPC/Tai Ming/Zone 2/Brandy Man/Ghost/BottleDrop" ), new Microsoft.Xna.Framework.Vector2( 13f, 31f ), 4, 13, 23, 34, 0, 0, 13, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false );
				xFloatingRumBottle = SoG.SortedAnimated.CreateChameleon( xGhostBranDi.xTransform.v2Pos, 0, denxAnimations );
				xFloatingRumBottle.xRenderComponent.AsAnimated(  ).fPassedTicks = xGhostBranDi.xRenderComponent.fPassedTicks - 1f;
				xFloatingRumBottle.xRenderComponent.Update(  );
				// With bDestroyAtEnd off, the bottle is not removed when its clamped drop
				// animation ends. ID 54 marks it for destruction instead.
				xFloatingRumBottle.bDestroyAtEnd = false;
				xFloatingRumBottle.xRenderComponent.fVirtualHeight = -1f;
				SoG.Program.game._EffectMaster_AddEffect( xFloatingRumBottle );
				return;
			}
			
			
			if ( byInstructionID == 51 )
			{
				iGhostBranDiState = 0;
				// Moves the ghost to (-1000, 0) and switches the bottle to its drop animation. If
				// ID 50 never built the bottle, one is built at (1185, 823), and it is synced to
				// the ghost only when the ghost exists.
				if ( xGhostBranDi != null )
				{
					xGhostBranDi.xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( -1000f, 0f ) );
				}
				
				if ( xFloatingRumBottle == null )
				{
					System.Collections.Generic.Dictionary<ushort, SoG.Animation> denxAnimations = new System.Collections.Generic.Dictionary<ushort, SoG.Animation>(  );
					denxAnimations[ 0 ] = new SoG.Animation( 0, 0, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>( "Sprites/NPC/Tai Ming/Zone 2/Brandy Man/Ghost/RightBottleOnly" ), new Microsoft.Xna.Framework.Vector2( 12f, 45f ), 4, 18, 34, 49, 0, 0, 24, SoG.Animation.LoopSettings.Looping, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false );
					denxAnimations[ 1 ] = new SoG.Animation( 1, 0, SoG.CAS.RegionContent.Load<Microsoft.Xna.Framework.Graphics.Texture2D>( "Sprites/NPC/Tai Ming/Zone 2/Brandy Man/Ghost/BottleDrop" ), new Microsoft.Xna.Framework.Vector2( 13f, 31f ), 4, 13, 23, 34, 0, 0, 13, SoG.Animation.LoopSettings.Clamp, SoG.Animation.CancelOptions.IgnoreIfPlaying, false, false );
					xFloatingRumBottle = SoG.SortedAnimated.CreateChameleon( new Microsoft.Xna.Framework.Vector2( 1185f, 823f ), 0, denxAnimations );
					if ( xGhostBranDi != null )
					{
						xFloatingRumBottle.xRenderComponent.AsAnimated(  ).fPassedTicks = xGhostBranDi.xRenderComponent.fPassedTicks - 1f;
					}
					
					xFloatingRumBottle.xRenderComponent.Update(  );
					xFloatingRumBottle.bDestroyAtEnd = false;
					xFloatingRumBottle.xRenderComponent.fVirtualHeight = -1f;
					SoG.Program.game._EffectMaster_AddEffect( xFloatingRumBottle );
				}
				
				xFloatingRumBottle.xRenderComponent.AsAnimated(  ).SwitchAnimation(1);
				return;
			}
			
			
			
			if ( byInstructionID == 52 )
			{
				if ( xGhostBranDi != null )
				{
					xGhostBranDi.xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( -1000f, 0f ) );
				}
				
				// Moves the ghost and, if present, Fred to (-1000, 0). It then adds a pickup
				// trigger over the box x 1176 to 1195, y 813 to 827, which holds the bottle's
				// fallback point (1185, 823).
				if ( SoG.Program.game.xLevelMaster.denxNamedEntities.ContainsKey( SoG.NPCCodex.NPCTypes.Fred ) )
				{
					SoG.Program.game.xLevelMaster.denxNamedEntities[ SoG.NPCCodex.NPCTypes.Fred ].xTransform.SetBoth( new Microsoft.Xna.Framework.Vector2( -1000f, 0f ) );
				}
				
				xPickupRumBottleTrigger = new SoG.GroundFlagTrigger( SoG.FlagCodex.FlagID._Event_PickedUpEmptyRumBottle, new SoG.BoxCollider( 1176, 813, 20, 15 ), new System.Collections.Generic.List<SoG.Collider>(  ), false );
				xPickupRumBottleTrigger.colHitbox.ibitLayers = 2;
				xPickupRumBottleTrigger.bCheckVsPlayers = true;
				// The trigger forwards its flag as client, is not broadcast, stays enabled after
				// firing, and carries the local player's server number as its sub trigger.
				xPickupRumBottleTrigger.bForwardFlagAsClient = true;
				xPickupRumBottleTrigger.bBroadcastTrigger = false;
				xPickupRumBottleTrigger.bDisableOnTrigger = false;
				xPickupRumBottleTrigger.byFlagSubTrigger = SoG.CAS.LocalPlayer.xEntity.byPlayerNumberOnServer;
				SoG.Program.game.xLevelMaster.lxSceneTriggers.Add( xPickupRumBottleTrigger );
				return;
			}
			
			
			if ( byInstructionID == 53 )
			{
				// Sets the ghost state to 2. ID 50 uses 10 and ID 51 uses 0.
				iGhostBranDiState = 2;
				return;
			}
			
			
			if ( byInstructionID == 54 )
			{
				// Marks the bottle for destruction when one exists.
				if ( xFloatingRumBottle != null )
				{
					xFloatingRumBottle.bToBeDestroyed = true;
					return;
				}
				
				return;
			}
			
			
			if ( byInstructionID == 55 )
			{
				// Stores the loot position from afParams[0] and [1], drops the loot, and a server
				// sends both values on to clients.
				v2LootPosition = new Microsoft.Xna.Framework.Vector2( afParams[ 0 ], afParams[ 1 ] );
				DropLoot(  );
				if ( SoG.CAS.NetworkRole == SoG.NetworkHelperInterface.NetworkRole.Server )
				{
					SendNetworkInstruction(55, new float[] { afParams[ 0 ],afParams[ 1 ] } );
				}
				
				return;
			}
		}
	}
}

/*
 * Decides whether roguelike trophies are earned, grants them with their rewards, and looks up
 * localised text. _Trophies_CheckRoguelikeTrophy first drops the request for forced-seed runs,
 * replays, sessions with trophies disabled, or when the "noachievs" debug flag is set. It then
 * tests the trophy's condition against the cleared-challenge list or the current run's floor
 * grades, and passes winners to _Trophies_AwardTrophy. That method records the trophy, reports it
 * to Steam when active, and pays out its reward. The text methods read the override library before
 * the default one, and LanguageSwitch empties cached descriptions after a language change.
 */
using System;
using System.Collections.Generic;

namespace SoG
{
	public partial class Game1
	{
		#region Trophy Code

		/// <summary>
		/// Called with a trophy type when something may have earned it. Every branch below reads
		/// shared state, so the session and global roguelike data must already be loaded.
		/// </summary>
		public void _Trophies_CheckRoguelikeTrophy( Trophies.TrophyTypes enType )
		{
			// Forced seeds, replays and trophy-disabled sessions never earn trophies, so nothing
			// below runs for them.
			if( xGameSessionData.xRogueLikeSession.bForceSeed || 
				xGameSessionData.xRogueLikeSession.bInReplay ||
				xGameSessionData.xRogueLikeSession.TrophiesDisabled )
				return;

			if( CAS.IsDebugFlagSet( "noachievs" ) )
				return;

			// These reach-an-area trophies have no further condition: asking is enough to award
			// them. None of them matches the if-chain that follows, so they fall through it
			// untouched.
			switch( enType )
			{
				case Trophies.TrophyTypes.ReachEvergrind:
				case Trophies.TrophyTypes.ReachFlyingFortress:
				case Trophies.TrophyTypes.ReachPumpkin:
				case Trophies.TrophyTypes.ReachSnowland:
				case Trophies.TrophyTypes.ReachTempleOfSeasons:
				case Trophies.TrophyTypes.RedTerror:
				case Trophies.TrophyTypes.ReachMtBloom:
				case Trophies.TrophyTypes.ReachTaiMing:
					_Trophies_AwardTrophy( enType );
					break;
				default: break;
			}

			// Each EveryChallenge branch lists its area's challenge rooms and awards only if all
			// of them are in the persistent lenChallengesCleared list. Clears from earlier runs
			// count, not just this session.
			if( enType == Trophies.TrophyTypes.EveryChallengePillar )
			{
				List<RogueLikeMode.Room.ChallengeRooms> localChallengeRooms = new List<RogueLikeMode.Room.ChallengeRooms>()
				{
					RogueLikeMode.Room.ChallengeRooms.Pillar_OfferingGuardians,
					RogueLikeMode.Room.ChallengeRooms.Pillar_SmashTime,
					RogueLikeMode.Room.ChallengeRooms.EscapeSeq,
					RogueLikeMode.Room.ChallengeRooms.Julius_AndMoreJulius,
					RogueLikeMode.Room.ChallengeRooms.Julius_AndJulius,
					RogueLikeMode.Room.ChallengeRooms.Julius,
					RogueLikeMode.Room.ChallengeRooms.Julius_Scram,
					RogueLikeMode.Room.ChallengeRooms.Julius_Prisoner
				};

				// Starts true and is cleared by any missing room. For example, if 7 of these 8
				// rooms are cleared, complete ends false and nothing is awarded.
				bool complete = true;

				for( int i = 0; i < localChallengeRooms.Count; i++ )
				{
					// The continue only skips the else, so the loop always walks the whole list
					// instead of stopping at the first missing room.
					if( xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Contains( localChallengeRooms[ i ] ) )
						continue;
					else
						complete = false;
				}

				if( complete )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.EveryChallengeEvergrind )
			{
				// The two chicken rooms here also count toward the HerdChickens trophies further
				// down.
				List<RogueLikeMode.Room.ChallengeRooms> localChallengeRooms = new List<RogueLikeMode.Room.ChallengeRooms>()
				{
					RogueLikeMode.Room.ChallengeRooms.Evergrind_Lava,
					RogueLikeMode.Room.ChallengeRooms.Evergrind_SlimeJail,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Dinner,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Hop,
					RogueLikeMode.Room.ChallengeRooms.MotherBrainBrigade,
					RogueLikeMode.Room.ChallengeRooms.ShieldBro,
					RogueLikeMode.Room.ChallengeRooms.Evergrind_DoubleTrouble,
					RogueLikeMode.Room.ChallengeRooms.KeyToverGuardians
				};

				bool complete = true;

				for( int i = 0; i < localChallengeRooms.Count; i++ )
				{
					if( xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Contains( localChallengeRooms[ i ] ) )
						continue;
					else
						complete = false;
				}

				if( complete )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.EveryChallengeHalloween )
			{
				// Seven rooms; the two chicken rooms also count toward HerdChickens.
				List<RogueLikeMode.Room.ChallengeRooms> localChallengeRooms = new List<RogueLikeMode.Room.ChallengeRooms>()
				{
					RogueLikeMode.Room.ChallengeRooms.ForestQuest,
					RogueLikeMode.Room.ChallengeRooms.BoringBossSequence,
					RogueLikeMode.Room.ChallengeRooms.BoricTrials,
					RogueLikeMode.Room.ChallengeRooms.BoringVsBobbery,
					RogueLikeMode.Room.ChallengeRooms.CarmenSan,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Interrogation,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Kitchen
				};

				bool complete = true;

				for( int i = 0; i < localChallengeRooms.Count; i++ )
				{
					if( xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Contains( localChallengeRooms[ i ] ) )
						continue;
					else
						complete = false;
				}

				if( complete )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.EveryChallengeFlying )
			{
				// Five rooms, none of which appear in any other list in this method.
				List<RogueLikeMode.Room.ChallengeRooms> localChallengeRooms = new List<RogueLikeMode.Room.ChallengeRooms>()
				{
					RogueLikeMode.Room.ChallengeRooms.BogLand,
					RogueLikeMode.Room.ChallengeRooms.SharpAndNasty,
					RogueLikeMode.Room.ChallengeRooms.MithosisForYou,
					RogueLikeMode.Room.ChallengeRooms.HoarfrostFactory,
					RogueLikeMode.Room.ChallengeRooms.MantisTower
				};

				bool complete = true;

				for( int i = 0; i < localChallengeRooms.Count; i++ )
				{
					if( xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Contains( localChallengeRooms[ i ] ) )
						continue;
					else
						complete = false;
				}

				if( complete )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.EveryChallengeSnowland )
			{
				// Clearing Chicken_Wood or Chicken_Whoop here also counts for HerdChickens.
				List<RogueLikeMode.Room.ChallengeRooms> localChallengeRooms = new List<RogueLikeMode.Room.ChallengeRooms>()
				{
					RogueLikeMode.Room.ChallengeRooms.Chicken_Wood,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Whoop,
					RogueLikeMode.Room.ChallengeRooms.SnailTrail,
					RogueLikeMode.Room.ChallengeRooms.SnailOnASlide,
					RogueLikeMode.Room.ChallengeRooms.EnclavesNest,
					RogueLikeMode.Room.ChallengeRooms.Alpha,
					RogueLikeMode.Room.ChallengeRooms.Gus
				};

				bool complete = true;

				for( int i = 0; i < localChallengeRooms.Count; i++ )
				{
					if( xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Contains( localChallengeRooms[ i ] ) )
						continue;
					else
						complete = false;
				}

				if( complete )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.EveryChallengeTempleOfSeasons )
			{
				// Five rooms, including two chicken rooms that HerdChickens also counts.
				List<RogueLikeMode.Room.ChallengeRooms> localChallengeRooms = new List<RogueLikeMode.Room.ChallengeRooms>()
				{
					RogueLikeMode.Room.ChallengeRooms.Chicken_McAwful,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Somehow,
					RogueLikeMode.Room.ChallengeRooms.Gallery,
					RogueLikeMode.Room.ChallengeRooms.Temple_MegaSeziureGoblin,
					RogueLikeMode.Room.ChallengeRooms.GulanikaWins
				};

				bool complete = true;

				for( int i = 0; i < localChallengeRooms.Count; i++ )
				{
					if( xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Contains( localChallengeRooms[ i ] ) )
						continue;
					else
						complete = false;
				}

				if( complete )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.EveryChallengeMtBloom )
			{
				// Five rooms, checked the same way as the other areas.
				List<RogueLikeMode.Room.ChallengeRooms> localChallengeRooms = new List<RogueLikeMode.Room.ChallengeRooms>()
				{
					RogueLikeMode.Room.ChallengeRooms.PathologicalKnight,
					RogueLikeMode.Room.ChallengeRooms.BigBallsToKick,
					RogueLikeMode.Room.ChallengeRooms.LunaticCore,
					RogueLikeMode.Room.ChallengeRooms.Lich_Capteran,
					RogueLikeMode.Room.ChallengeRooms.RogersRats
				};

				bool complete = true;

				for( int i = 0; i < localChallengeRooms.Count; i++ )
				{
					if( xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Contains( localChallengeRooms[ i ] ) )
						continue;
					else
						complete = false;
				}

				if( complete )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.EveryChallengeTaiMing )
			{
				// The last area list; it is checked like the others.
				List<RogueLikeMode.Room.ChallengeRooms> localChallengeRooms = new List<RogueLikeMode.Room.ChallengeRooms>()
				{
					RogueLikeMode.Room.ChallengeRooms.ResonantCore,
					RogueLikeMode.Room.ChallengeRooms.Taiming_Alghazanth,
					RogueLikeMode.Room.ChallengeRooms.BoringBalls,
					RogueLikeMode.Room.ChallengeRooms.JovianCore,
					RogueLikeMode.Room.ChallengeRooms.ResonantCascade
				};

				bool complete = true;

				for( int i = 0; i < localChallengeRooms.Count; i++ )
				{
					if( xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Contains( localChallengeRooms[ i ] ) )
						continue;
					else
						complete = false;
				}

				if( complete )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.SPillarMountains )
			{
				// The S-grade branches map each area to a fixed slot in the current run's
				// lenFloorGrades, numbered 0 to 7 in the order written here. The list must already
				// hold that slot when this runs, or the indexer throws. Only an S grade awards;
				// any other grade does nothing.
				if( xGameSessionData.xRogueLikeSession.lenFloorGrades[ 0 ] == GameSessionData.ArcadeGrade.S )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.SEvergrindFields )
			{
				// Slot 1 is read for this area.
				if( xGameSessionData.xRogueLikeSession.lenFloorGrades[ 1 ] == GameSessionData.ArcadeGrade.S )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.SHalloweenForest )
			{
				// Slot 2.
				if( xGameSessionData.xRogueLikeSession.lenFloorGrades[ 2 ] == GameSessionData.ArcadeGrade.S )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.SFlyingFortress )
			{
				// Slot 3.
				if( xGameSessionData.xRogueLikeSession.lenFloorGrades[ 3 ] == GameSessionData.ArcadeGrade.S )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.SSnowland )
			{
				// Slot 4.
				if( xGameSessionData.xRogueLikeSession.lenFloorGrades[ 4 ] == GameSessionData.ArcadeGrade.S )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.STempleOfSeasons )
			{
				// Slot 5.
				if( xGameSessionData.xRogueLikeSession.lenFloorGrades[ 5 ] == GameSessionData.ArcadeGrade.S )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.SMtBloom )
			{
				// Slot 6.
				if( xGameSessionData.xRogueLikeSession.lenFloorGrades[ 6 ] == GameSessionData.ArcadeGrade.S )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.STaiMing )
			{
				// Slot 7, the last slot these branches read.
				if( xGameSessionData.xRogueLikeSession.lenFloorGrades[ 7 ] == GameSessionData.ArcadeGrade.S )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
			else if( enType == Trophies.TrophyTypes.HerdChickens5 ||
					 enType == Trophies.TrophyTypes.HerdChickens10 )
			{
				// Both chicken trophies share this list of 14 rooms, which gathers the chicken and
				// Julius rooms from several areas. Each trophy needs a threshold count, not the
				// whole set.
				List<RogueLikeMode.Room.ChallengeRooms> localChallengeRooms = new List<RogueLikeMode.Room.ChallengeRooms>()
				{
					RogueLikeMode.Room.ChallengeRooms.Chicken_Hop,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Dinner,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Trio,
					RogueLikeMode.Room.ChallengeRooms.Julius,
					RogueLikeMode.Room.ChallengeRooms.Julius_Scram,
					RogueLikeMode.Room.ChallengeRooms.Julius_Prisoner,
					RogueLikeMode.Room.ChallengeRooms.Julius_AndJulius,
					RogueLikeMode.Room.ChallengeRooms.Julius_AndMoreJulius,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Interrogation,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Kitchen,
					RogueLikeMode.Room.ChallengeRooms.Chicken_McAwful,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Somehow,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Wood,
					RogueLikeMode.Room.ChallengeRooms.Chicken_Whoop
				};

				// Counts the cleared rooms from the list. For example, with 6 cleared,
				// HerdChickens5 passes (6 >= 5) but HerdChickens10 does not.
				int amount_found = 0;
				for( int i = 0; i < localChallengeRooms.Count; i++ )
				{
					if( xGlobalData.xLocalRoguelikeData.xStats.lenChallengesCleared.Contains( localChallengeRooms[ i ] ) )
					{
						amount_found++;
						continue;
					}
				}

				// The type is checked again here because both types reach this branch and each has
				// its own threshold.
				if( enType == Trophies.TrophyTypes.HerdChickens5 &&
					amount_found >= 5 )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
				else if( enType == Trophies.TrophyTypes.HerdChickens10 &&
						 amount_found >= 10 )
				{
					_Trophies_AwardTrophy( enType );
					return;
				}
			}
		}

		/// <summary>
		/// Grants a trophy: it marks the trophy in the GUI, adds it to the journal's awarded set,
		/// reports it to Steam when Steam is active, and logs it in the roguelike stats during
		/// roguelike mode. After that it pays out the reward. The lookup throws if the type has no
		/// entry in denxTrophyCodex.
		/// </summary>
		public void _Trophies_AwardTrophy( Trophies.TrophyTypes enType )
		{
			Trophies.Trophy xTrophy = Trophies.denxTrophyCodex[ enType ];

			xLocalPlayer.xGUIStuff.SetTrophyCompleted( xTrophy );
			xLocalPlayer.xJournalInfo.henAwardedTrophies.Add( enType );

			if( SteamworksMan.bUsingSteam )
			{
				SteamworksMan.Achieve( enType );
			}

			if( CAS.GameMode == StateMaster.GameModes.RogueLike )
			{
				xGlobalData.xLocalRoguelikeData.xStats.lenTrophies.Add( enType );
			}

			// The Coin, Item and Exp rewards are cast to their subclasses, so each reward object
			// must really be the class its enRewardType names.
			switch( xTrophy.xReward.enRewardType )
			{
				case Trophies.TrophyReward.RewardType.Coin:
					xLocalPlayer.xInventory.AddMoney( ( (Trophies.CoinReward) xTrophy.xReward ).iAmount );
					break;
				case Trophies.TrophyReward.RewardType.Item:
					xLocalPlayer.xInventory.AddItem( ( (Trophies.ItemReward) xTrophy.xReward ).enType, 1 );
					break;
				case Trophies.TrophyReward.RewardType.Exp:
					// Trophy experience is granted with the Boss enemy category.
					_Player_GrantEXPToPlayer( xLocalPlayer, ((Trophies.EXPReward) xTrophy.xReward).iAmount, EnemyDescription.Category.Boss );
					break;
				default:
					// Any other reward type does nothing unless the object is a
					// TransferrableItemReward.
					if( !( xTrophy.xReward is Trophies.TransferrableItemReward ) )
						break;
					Trophies.TransferrableItemReward xTransItemReward = (Trophies.TransferrableItemReward) xTrophy.xReward;
					// This part gets the game through Program.GetTheGame() and Program.game, not
					// through this instance.
					Game1 xRealGame = Program.GetTheGame();
					xRealGame._Item_PickUp( xTransItemReward.enItemType, xLocalPlayer, xTransItemReward.iAmount );

					// Roguelike essence is added to a capped counter instead of the transferable
					// list. For example, 990 held plus a reward of 20 gives 1010, which is clamped
					// to 999.
					if(xTransItemReward.enItemType == ItemCodex.ItemTypes._KeyItem_RoguelikeEssence)
					{
						Program.game.xGlobalData.xLocalRoguelikeData.iEssence += xTransItemReward.iAmount;
						if(Program.game.xGlobalData.xLocalRoguelikeData.iEssence > 999)
							Program.game.xGlobalData.xLocalRoguelikeData.iEssence = 999;
					}
					else
					{
						Program.game.xGlobalData.xLocalRoguelikeData.lenAquiredTransferrableItems.Add(xTransItemReward.enItemType);
					}
					break;
			}
		}

		#endregion

		#region Language
		/// <summary>
		/// Looks up a text line by category and ID, using the override library if it has the entry
		/// and the default library otherwise. If neither has it, the placeholder
		/// "_string_not_found?!!" is returned.
		/// </summary>
		public string MiscTextLibrary_GetText( string sCategory, string sID )
		{
			string s = "";
			// Set only when the chosen entry has a conditionals list; this decides whether
			// dialogue variables get substituted.
			bool bParseOverride = false;

			if( xMiscTextGod_Override != null &&
				xMiscTextGod_Override.dsxTextCollections.ContainsKey( sCategory ) &&
				xMiscTextGod_Override.dsxTextCollections[ sCategory ].dsxTexts.ContainsKey( sID ) )
			{
				// If the override has this exact category and ID, it wins outright and the default
				// library is never checked.
				s = xMiscTextGod_Override.dsxTextCollections[ sCategory ].dsxTexts[ sID ].sUnparsedFullLine;
				bParseOverride = (xMiscTextGod_Override.dsxTextCollections[ sCategory ].dsxTexts[ sID ].lxConditionals != null);
			}
			else if( xMiscTextGod_Default != null &&
					 xMiscTextGod_Default.dsxTextCollections.ContainsKey( sCategory ) &&
					 xMiscTextGod_Default.dsxTextCollections[ sCategory ].dsxTexts.ContainsKey( sID ) )
			{
				s = xMiscTextGod_Default.dsxTextCollections[ sCategory ].dsxTexts[ sID ].sUnparsedFullLine;
				bParseOverride = (xMiscTextGod_Default.dsxTextCollections[ sCategory ].dsxTexts[ sID ].lxConditionals != null);
			}
			else
			{
				s = "_string_not_found?!!";
			}

			// Library-string parsing runs on every result, including the not-found placeholder.
			s = Program.game.String_ParseLibraryStrings( s );

			// Dialogue variables are never substituted on the main menu, even for entries that
			// have conditionals.
			if( bParseOverride && xStateMaster.enGameState != StateMaster.GameStates.MainMenu )
				s = Dialogue_ParseVariables( s );

			return s;
		}
		/// <summary>
		/// Forwards to the English-only lookup or the normal lookup, depending on the flag.
		/// </summary>
		public string MiscTextLibrary_GetText( string sCategory, string sID, bool bGetEnglish )
		{
			if( bGetEnglish )
			{
				return MiscTextLibrary_GetText_English( sCategory, sID );
			}
			else
			{
				return MiscTextLibrary_GetText( sCategory, sID );
			}
		}
		/// <summary>
		/// Reads only the default library and skips dialogue-variable parsing. This gives the
		/// default-library text even while an override library is loaded.
		/// </summary>
		public string MiscTextLibrary_GetText_English( string sCategory, string sID )
		{
			string s = "";

			if( xMiscTextGod_Default != null &&
					 xMiscTextGod_Default.dsxTextCollections.ContainsKey( sCategory ) &&
					 xMiscTextGod_Default.dsxTextCollections[ sCategory ].dsxTexts.ContainsKey( sID ) )
			{
				s = xMiscTextGod_Default.dsxTextCollections[ sCategory ].dsxTexts[ sID ].sUnparsedFullLine;
			}
			else
			{
				s = "_string_not_found?!!";
			}

			s = Program.game.String_ParseLibraryStrings( s );

			return s;
		}

		/// <summary>
		/// Run after the language libraries change. If neither the dialogue override nor the text
		/// override is loaded, the saved language path is reset to empty.
		/// </summary>
		public void LanguageSwitch()
		{
			if( xDialogueGod_Override == null && xMiscTextGod_Override == null )
				xOptions.sLanguagePath = "";

			// These caches are emptied and DialogueQuery.Init is run again, so entries stored
			// under the previous language are dropped.
			ItemCodex.denxLoadedDescriptions.Clear();
			EnemyCodex.lxSortedCardEntries.Clear();
			EnemyCodex.lxSortedDescriptions.Clear();
			EnemyCodex.denxDescriptionDict.Clear();
			DialogueQuery.Init();
		}

		#endregion
	}
}
